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
                    viewModel.CloseInteraction.Raised += (s, args) =>
                    {
                        Close();
                        args.Callback(null);
                    };
                }
            };
        }
    }
}
