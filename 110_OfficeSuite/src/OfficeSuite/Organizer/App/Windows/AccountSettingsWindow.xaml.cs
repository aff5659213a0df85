/*
 * Routes the window's Closing event through the WindowClosing command stored under the
 * "WindowCommands" resource, so that command can veto the close. After the window has closed,
 * DataContext is cleared.
 */
using System.ComponentModel;
using System.Windows;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for AccountSettingsWindow.xaml
    /// </summary>
    public partial class AccountSettingsWindow : OfficeSuiteAsyncClosableWindow
    {
        public AccountSettingsWindow()
        {
            InitializeComponent();

            Closing += OnClosing;
            // Clearing DataContext on close detaches the window's bindings from the view model.
            Closed += AccountSignatureWindow_Closed;
        }

        private void AccountSignatureWindow_Closed(object sender, System.EventArgs e)
        {
            DataContext = null;
        }

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // If the resource is missing, is not IAccountSettingsWindowCommands, or the command
            // cannot execute, the close proceeds unchanged.
            if (Resources["WindowCommands"] is IAccountSettingsWindowCommands windowCommands
                && windowCommands.WindowClosing.CanExecute(null))
            {
                // Passes the incoming Cancel value through, so a cancel already set by an earlier
                // handler is not lost.
                var closingEventArgs = new WindowClosingEventArgs
                {
                    ForceClose = false,
                    Cancel = cancelEventArgs.Cancel,
                };

                windowCommands.WindowClosing.Execute(closingEventArgs);
                // Copying Cancel back is what lets the command stop the window from closing.
                cancelEventArgs.Cancel = closingEventArgs.Cancel;
            }
        }
    }
}
