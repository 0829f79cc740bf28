using System.Drawing;

namespace BrareVel_PXML.Properties
{
    /// <summary>
    /// The log window's filter button images: blank 16x16 placeholders.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap log_error
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Bitmap log_warning
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Bitmap log_info
        {
            get { return new Bitmap(16, 16); }
        }

        internal static Bitmap log_debug
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
