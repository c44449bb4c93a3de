/*
 * Each property loads the embedded PNG whose manifest name is the property name plus ".png",
 * building a new Bitmap on every read rather than caching one.
 */
using System.Drawing;

namespace ExcelAddIn1.Properties
{
    /// <summary>
    /// The ribbon's images, embedded in the assembly.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap file { get { return Load("file"); } }

        internal static Bitmap user { get { return Load("user"); } }

        internal static Bitmap cloudUpload { get { return Load("cloudUpload"); } }

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name + ".png"));
        }
    }
}
