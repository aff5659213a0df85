/*
 * Announces the import-source page's loading to the window and keeps Ctrl-modified clicks and
 * Ctrl+Space away from the list box, whose selection those gestures would toggle.
 */
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Organizer.App.ImportWizard.Views.Events;
using Button = System.Windows.Controls.Button;
using ListBox = System.Windows.Controls.ListBox;
using UserControl = System.Windows.Controls.UserControl;

namespace OfficeSuite.Organizer.App.ImportWizard.Views.Pages;

/// <summary>
/// Interaction logic for ChooseImportSourcePageView.xaml
/// </summary>
public partial class ChooseImportSourcePageView : UserControl
{
    public ChooseImportSourcePageView()
    {
        InitializeComponent();
        Loaded += ChooseImportSourcePageView_Loaded;
    }

    private void ChooseImportSourcePageView_Loaded(object sender, RoutedEventArgs e)
    {
        RaiseEvent(new RoutedEventArgs(ImportWizardPageViewEvents.ImportWizardPageViewLoadedEvent, this));
    }

    private void ListBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            // Handling the preview event stops the click before the ListBox's own selection logic
            // sees it.
            e.Handled = true;
        }
    }

    private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Only Ctrl+Space is suppressed; Space alone still reaches the list.
        if (e.Key == Key.Space)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                e.Handled = true;
            }
        }
    }
}
