using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for ShortcutsSettingsWindow.xaml
    /// </summary>
    public partial class ShortcutsSettingsWindow : DialogWindow2
    {
        public ShortcutsSettingsWindow()
        {
            InitializeComponent();
            // The window closes when its view's view model (from the window's resources) asks to.
            ((FrameworkElement)Content).DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ViewModels.FileMenu.ShortcutsViewModel viewModel)
                {
                    var closeWindowAction = new global::OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction();
                    closeWindowAction.Attach(this);
                    new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = viewModel.CloseInteraction }.Actions.Add(closeWindowAction);
                }
            };
        }
    }
}
