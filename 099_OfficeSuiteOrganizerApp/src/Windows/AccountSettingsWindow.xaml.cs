/*
 * Connects the account settings dialog to its view model. Whenever the DataContext changes to an
 * AccountSettingsViewModel, each of that view model's interaction requests is attached to an
 * action on this window. One request closes the window, two show plain message boxes, one asks a
 * Yes/No question with a check box, and one opens a help dialog. Any other DataContext type
 * attaches nothing.
 */
using System.Windows;
using System.Windows.Controls;

using QuareFen;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;

using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Windows
{
    public partial class AccountSettingsWindow : DialogWindow2
    {
        public AccountSettingsWindow()
        {
            InitializeComponent();
            // The window closes when its view model asks to.
            DataContextChanged += (sender, e) =>
            {
                // The pattern test also skips null, which is the new value when the DataContext is
                // cleared.
                if (e.NewValue is AccountSettingsViewModel viewModel)
                {
                    this.AttachInteraction(viewModel.CloseInteraction, new global::OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction());
                    // Its notices, errors, certificate and help prompts show as dialogs over this window.
                    this.AttachInteraction(viewModel.NotificationDialogInteraction, new ShowSimpleMessageBoxDialogAction());
                    this.AttachInteraction(viewModel.ErrorDialogInteraction, new ShowSimpleMessageBoxDialogAction());
                    // This is the only prompt here that asks Yes or No with a check box; the plain
                    // message boxes above take the action's default buttons.
                    this.AttachInteraction(viewModel.ConfirmationCertificateInteraction, new ShowCheckBoxMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo });
                    this.AttachInteraction(viewModel.HelpInteraction, new ShowHelpDialogAction());
                }
            };
        }
    }
}
