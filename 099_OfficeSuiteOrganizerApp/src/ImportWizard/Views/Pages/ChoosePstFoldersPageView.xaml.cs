/*
 * Shows the PST folder page, and once it is loaded raises the shared page-loaded event, so the
 * window can refresh its default-button handling.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.App.ImportWizard.Views.Events;

namespace OfficeSuite.Organizer.App.ImportWizard.Views.Pages;

/// <summary>
/// Interaction logic for ChoosePstFoldersPageView.xaml
/// </summary>
public partial class ChoosePstFoldersPageView : UserControl
{
    public ChoosePstFoldersPageView()
    {
        InitializeComponent();
        Loaded += ChoosePstFoldersPageView_Loaded;
    }

    private void ChoosePstFoldersPageView_Loaded(object sender, RoutedEventArgs e)
    {
        // Raised on Loaded, when the view sits in the window's element tree that the event bubbles
        // through.
        RaiseEvent(new RoutedEventArgs(ImportWizardPageViewEvents.ImportWizardPageViewLoadedEvent, this));
    }

    private void TreeView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }
}
