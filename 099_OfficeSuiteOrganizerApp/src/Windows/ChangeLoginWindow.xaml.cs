/*
 * Code-behind for the change-login dialog. Once a ChangeLoginViewModel becomes the DataContext, a
 * close action bound to this window is run by a trigger on the view model's close request. Any
 * other DataContext leaves the window without that hook.
 */
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for ChangeLoginWindow.xaml.
    /// </summary>
    public partial class ChangeLoginWindow : DialogWindow2
    {
        public ChangeLoginWindow()
        {
            InitializeComponent();
            // The window closes when its view model asks to.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ViewModels.ChangeLoginViewModel viewModel)
                {
                    var closeWindowAction = new global::OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction();
                    closeWindowAction.Attach(this);
                    new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = viewModel.CloseInteraction }.Actions.Add(closeWindowAction);
                }
            };
        }
    }
}
