/*
 * Loads bitmaps by name from the resources embedded for this type, through one shared
 * ResourceManager.
 */
using System.Drawing;
using System.Resources;

namespace ZalvaRex.Properties
{
    internal static class Resources
    {
        private static readonly ResourceManager manager = new ResourceManager(typeof(Resources));

        /// <summary>
        /// Each getter looks up its own property name and calls GetObject again on every access; a
        /// missing name gives null, and a non-bitmap object makes the cast throw.
        /// </summary>
        internal static Bitmap czg => (Bitmap)manager.GetObject(nameof(czg));

        internal static Bitmap czh => (Bitmap)manager.GetObject(nameof(czh));

        internal static Bitmap czb => (Bitmap)manager.GetObject(nameof(czb));

        internal static Bitmap cyn => (Bitmap)manager.GetObject(nameof(cyn));

        internal static Bitmap cyo => (Bitmap)manager.GetObject(nameof(cyo));

        internal static Bitmap cyq => (Bitmap)manager.GetObject(nameof(cyq));

        internal static Bitmap cyp => (Bitmap)manager.GetObject(nameof(cyp));
    }
}
