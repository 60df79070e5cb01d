/*
 * Routes error and info messages through one helper that picks how to show the dialog by whether a
 * form is given and which thread is calling.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// Shows error and info messages modally over a form, on that form's thread.
/// </summary>
internal class ProcessRegistry
{
    private static readonly ProcessRegistry instance = new ProcessRegistry();

    internal static ProcessRegistry GetInstance()
    {
        return instance;
    }

    internal void ShowErrorOnForm(string message, Form form)
    {
        Show(message, form, MessageDialog.ShowModal, MessageDialog.ShowCentered);
    }

    internal void ShowInfoOnForm(string message, Form form)
    {
        Show(message, form, InfoDialog.ShowModal, InfoDialog.ShowCentered);
    }

    /// <summary>
    /// Invoke blocks the calling thread until the modal dialog on the form's thread closes; with no
    /// form there is no owner to marshal to, so the centered variant runs on the caller's thread.
    /// </summary>
    private static void Show(string message, Form form, Action<IWin32Window, string, string> showModal, Action<string, string> showCentered)
    {
        if (form == null)
        {
            showCentered(message, string.Empty);
        }
        else if (form.InvokeRequired)
        {
            form.Invoke(new Action(() => showModal(form, message, string.Empty)));
        }
        else
        {
            showModal(form, message, string.Empty);
        }
    }
}
