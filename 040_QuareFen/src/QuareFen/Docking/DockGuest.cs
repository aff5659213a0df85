// Stand-in: the tab host program, which embeds a program's window in its own as a tab (started
// with /session=...), is in no part, and so is the guest library that registers with it. No host
// takes the content: registration fails (the program then ends, as it does when the host refuses
// it), and the state reports a guest sends to its host go nowhere.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace QuareFen.Docking.Shared
{
    /// <summary>
    /// A window that can be shown as a tab of the host's window.
    /// </summary>
    public interface IDockableWindow
    {
    }

    /// <summary>
    /// What the host reads from a guest program: the command line that reopens its document and its
    /// tab's title.
    /// </summary>
    public interface IGuestApplication
    {
        string CommandLine { get; }

        string Title { get; }
    }

    public enum TabLoadPhase
    {
        Downloading,
        Complete,
    }

    /// <summary>
    /// The guest's reports to its host of the tab's state.
    /// </summary>
    public static class DockGuestRegistration
    {
        public static void ReportCommandLine(string commandLine)
        {
        }

        public static void ReportTitle(string title)
        {
        }

        public static void ReportIsCloudFile(bool isCloudFile)
        {
        }

        public static void ReportIsModified(bool isModified)
        {
        }

        public static void ReportModal(bool isModal)
        {
        }

        public static void ReportLoadPhase(TabLoadPhase phase)
        {
        }

        public static void ReportLoadProgress(int value, int total)
        {
        }
    }
}

namespace QuareFen.DockGuest.Wpf
{
    using QuareFen.Docking.Shared;

    public static class TabbedWindowWPFContent
    {
        /// <summary>
        /// The window handle of the content embedded in the host's tab; zero while none is.
        /// </summary>
        public static IntPtr EmbeddedContentHwnd { get; private set; }

        /// <summary>
        /// Hands the window's content to the host named by the session; false when no host takes it.
        /// </summary>
        public static bool TryRegisterFromCommandLine(Window mainWindow, IDockableWindow dockableWindow, IGuestApplication guestApplication,
            string commandLine, string session, object logger, Task startupWorkCompleted, string title)
        {
            return false;
        }
    }
}
