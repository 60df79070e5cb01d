/*
 * Declares user32 imports and constants; sending WM_NCLBUTTONDOWN with HTCAPTION after
 * ReleaseCapture is the usual Win32 way to start a title-bar drag.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalvaRex.Objects
{
    internal static class NativeMethods
    {
        internal const int HTCAPTION = 2;

        internal enum WindowMessage
        {
            WM_NCLBUTTONDOWN = 0xA1,
        }

        [DllImport("user32.dll")]
        internal static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        internal static extern IntPtr SendMessage(IntPtr hWnd, WindowMessage msg, int wParam, int lParam);
    }
}
