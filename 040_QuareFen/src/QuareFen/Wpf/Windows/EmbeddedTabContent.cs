using System;
using System.Windows;

namespace QuareFen.Wpf.Windows
{
    /// <summary>
    /// What a program knows of being shown as a tab inside another program's window: whether this
    /// process was started as such an embedded tab (set once at start-up, from the command line).
    /// </summary>
    public static class EmbeddedTabContent
    {
        public static bool IsEmbeddedTabLaunch { get; set; }

        /// <summary>
        /// The handle of the content shown in the host's tab, once the host has taken it.
        /// </summary>
        public static IntPtr ContentHandle { get; set; }

        /// <summary>
        /// The registered window messages by which the host tells the tab that it is shown or hidden,
        /// and asks it to take the focus.
        /// </summary>
        public static string GuestPresentationMessageName { get; set; }

        public static string GuestFocusRequestMessageName { get; set; }

        /// <summary>
        /// Tells the host that a modal dialog of the tab opened (true) or closed (false).
        /// </summary>
        public static Action<bool> ModalReporter { get; set; }

        /// <summary>
        /// True while this process runs as a tab whose content a host has taken.
        /// </summary>
        public static bool IsInTabHostContext => IsEmbeddedTabLaunch && ContentHandle != IntPtr.Zero;

        /// <summary>
        /// Whether the host shows this tab; a program that is no tab is always shown.
        /// </summary>
        public static bool IsPresented { get; set; } = true;

        /// <summary>
        /// Raised when the host's window loses the activation.
        /// </summary>
        public static event EventHandler Deactivated;

        /// <summary>
        /// Raised when the host shows or hides the tab (IsPresented).
        /// </summary>
        public static event EventHandler PresentationChanged;

        /// <summary>
        /// A dialog that the user did not ask for shows only over a window that the user sees: never
        /// over a tab that its host hides.
        /// </summary>
        public static bool CanShowAutomaticDialog(Window owner)
        {
            return owner != null && (!IsInTabHostContext || IsPresented);
        }
    }
}
