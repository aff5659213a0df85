namespace GalreRex.Organizer.Wpf.Core
{
    using GalreRex.DesktopNotifications;
    using GalreRex.Organizer.Common;
    using GalreRex.Organizer.Common.Interfaces;

    /// <summary>
    /// The notification activator.
    /// </summary>
    /// <seealso cref="GalreRex.Organizer.Common.INotificationActivator" />
    public class NotificationActivator : INotificationActivator
    {
        /// <summary>
        /// The windows manager.
        /// </summary>
        private readonly IWindowsManager windowsManager;

        /// <summary>
        /// The dispatcher.
        /// </summary>
        private readonly IDispatcher dispatcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationActivator"/> class.
        /// </summary>
        /// <param name="windowsManager">The window manager.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public NotificationActivator(IWindowsManager windowsManager, IDispatcher dispatcher)
        {
            // Subscribes to a static event and never unsubscribes, so this instance stays alive
            // and keeps handling activations for the life of the process.
            ActivationNotification.Activated += this.ActivationNotification_Activated;
            this.windowsManager = windowsManager;
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Handles the Activated event of the ActivationNotification control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ActivationEventArgs" /> instance containing the event data.</param>
        private void ActivationNotification_Activated(object sender, ActivationEventArgs e)
        {
            // Activation may arrive off the UI thread, so the window is brought forward through
            // the dispatcher.
            this.dispatcher.InvokeAsync(() => this.windowsManager.ActivateActiveWindow(null, null));
        }
    }
}
