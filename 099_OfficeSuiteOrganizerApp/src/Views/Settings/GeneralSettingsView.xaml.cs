namespace OfficeSuite.Organizer.App.Views.Settings;

using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;
using OfficeSuite.Organizer.App.Windows;
using OfficeSuite.Organizer.Wpf.Actions;

/// <summary>
/// Interaction logic for GeneralSettingsView.xaml.
/// Settings user control to configure general settings.
/// </summary>
public partial class GeneralSettingsView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GeneralSettingsView"/> class.
    /// </summary>
    public GeneralSettingsView()
    {
        this.InitializeComponent();
        // The default mail program check tells its result, or asks to become the default, in a dialog over this page.
        this.DataContextChanged += (sender, e) =>
        {
            if (e.NewValue is GeneralSettingsViewModel viewModel)
            {
                this.AttachInteraction(viewModel.DefaultMailDialogInteraction, new ShowSimpleMessageBoxDialogAction());
                this.AttachInteraction(viewModel.PromptForDefaultMailClientDialogInteraction, new ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo });
            }
        };
    }

    private void ShortcutsButton_Click(object sender, RoutedEventArgs e)
    {
        var window = new ShortcutsSettingsWindow();
        // Modal: the shortcuts window blocks input to the settings page until it is closed, and
        // its result is not read.
        window.ShowDialog();
    }
}
