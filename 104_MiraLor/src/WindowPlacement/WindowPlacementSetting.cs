using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Serialization;
using CommonServiceLocator;
using OfficeSuite.Settings;

namespace MiraLor.WindowPlacement
{
    /// <summary>
    /// A window's last placement (its WINDOWPLACEMENT as XML), kept in the dialog settings under
    /// the window's type, and put back when the window opens again.
    /// </summary>
    public static class WindowPlacementSetting
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        public static void StorePlacement(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero || !GetWindowPlacement(handle, out WINDOWPLACEMENT placement))
            {
                return;
            }

            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, placement);
                Repository.WriteWindowsPlacement(window.GetType().FullName, writer.ToString());
            }
        }

        /// <summary>Nothing happens while no placement is stored for the window's type; a minimized one comes back normal.</summary>
        public static void RestoreLastPlacement(this Window window)
        {
            if (!Repository.TryReadWindowsPlacement(window.GetType().FullName, out string xmlData) || string.IsNullOrEmpty(xmlData))
            {
                return;
            }

            WINDOWPLACEMENT placement;
            using (var reader = new StringReader(xmlData))
            {
                placement = (WINDOWPLACEMENT)Serializer.Deserialize(reader);
            }

            placement.Length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            placement.Flags = 0;
            placement.ShowCmd = placement.ShowCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.ShowCmd;
            SetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);
        }

        private static IDialogSettingsRepository Repository => ServiceLocator.Current.GetInstance<IDialogSettingsRepository>();

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);
    }
}
