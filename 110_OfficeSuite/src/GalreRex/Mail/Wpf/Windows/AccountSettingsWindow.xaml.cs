/*
 * Routes the window's close request through a command held in its resources under
 * "WindowCommands", so that command decides whether closing goes ahead.
 */
using System.Windows;
using System.Windows.Controls;
using GalreRex.Mail.Wpf.Core;
using OfficeSuite.Organizer.Wpf.EventArguments;

namespace GalreRex.Mail.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for AccountSettingsWindow.xaml
    /// </summary>
    public partial class AccountSettingsWindow
    {
        public AccountSettingsWindow()
        {
            InitializeComponent();

            Closing += OnClosing;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            var closingCommands = Resources["WindowCommands"] as IAccountSettingsWindowCommands;

            // If the resource is missing, is not an IAccountSettingsWindowCommands, or the command
            // cannot execute, the close proceeds unchanged.
            if (closingCommands != null && closingCommands.WindowClosing.CanExecute(null))
            {
                var windowCloseArgument = new WindowClosingEventArgs
                {
                    ForceClose = false,
                    Cancel = cancelEventArgs.Cancel
                };

                closingCommands.WindowClosing.Execute(windowCloseArgument);

                // Copying the command's Cancel back onto the event is what lets the command keep
                // the window open.
                cancelEventArgs.Cancel = windowCloseArgument.Cancel;
            }
        }
    }
}
