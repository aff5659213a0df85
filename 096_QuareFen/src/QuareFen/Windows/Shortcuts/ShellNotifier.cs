using System.Runtime.InteropServices;

namespace QuareFen.Windows.Shortcuts
{
    public class ShellNotifier
    {
        // SHCNE_ASSOCCHANGED tells the shell to re-read file-type associations and drop
        // the icon cache, so desktop/Start-Menu shortcuts repaint with the new app icon.
        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        private const uint SHCNE_ASSOCCHANGED = 0x08000000;
        private const uint SHCNF_IDLIST = 0x0000;

        /// <summary>
        /// Passing SHCNF_IDLIST with null items makes a global notification that names no
        /// particular file.
        /// </summary>
        public static void RefreshGlobalIcons()
        {
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
