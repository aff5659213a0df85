using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for GraphReconnectDialogWindow.xaml
    /// </summary>
    public partial class GraphReconnectDialogWindow : Window
    {
        /// <summary>
        /// Derives from Window, unlike the DialogWindow2-based dialogs here.
        /// </summary>
        public GraphReconnectDialogWindow()
        {
            InitializeComponent();
            // The window closes when its view model asks to (after either button has set the result).
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ViewModels.GraphReconnectDialogViewModel viewModel)
                {
                    var closeWindowAction = new global::OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction();
                    closeWindowAction.Attach(this);
                    new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = viewModel.CloseInteraction }.Actions.Add(closeWindowAction);
                }
            };
        }
    }
}
