/*
 * Code-behind for a Gmail sign-in change window that, once its data context is set, links the view
 * model's close and notification requests to actions on the window.
 */
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    public partial class ChangeGmailLoginWindow
    {
        public ChangeGmailLoginWindow()
        {
            InitializeComponent();
            // The window closes when its view model asks to.
            DataContextChanged += (sender, e) =>
            {
                // Any other data context leaves the window unwired, and each new matching view
                // model gets its own fresh triggers.
                if (e.NewValue is global::OfficeSuite.Organizer.App.ViewModels.ChangeGmailLoginViewModel viewModel)
                {
                    var closeWindowAction = new global::OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction();
                    // Attach binds the action to this window, the object it acts on when run.
                    closeWindowAction.Attach(this);
                    new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = viewModel.CloseInteraction }.Actions.Add(closeWindowAction);
                    // Its sign-in notice shows as a dialog over this window.
                    var action = new global::OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction();
                    action.Attach(this);
                    new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = viewModel.NotificationDialogInteraction }.Actions.Add(action);
                }
            };
        }
    }
}
