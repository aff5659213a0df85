/*
 * Shows the page choosing a target folder for a PST import, and raises the shared page-loaded
 * event once the view is loaded into the window.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.App.ImportWizard.Views.Events;

namespace OfficeSuite.Organizer.App.ImportWizard.Views.Pages;

/// <summary>
/// Interaction logic for SelectTargetFolderForPstImportPageView.xaml
/// </summary>
public partial class SelectTargetFolderForPstImportPageView : UserControl
{
    public SelectTargetFolderForPstImportPageView()
    {
        InitializeComponent();
        Loaded += SelectTargetFolderForPstImportPageView_Loaded;
    }

    private void SelectTargetFolderForPstImportPageView_Loaded(object sender, RoutedEventArgs e)
    {
        // Bubbles up to the window, which then restarts its default-button behavior for the new
        // page's buttons.
        RaiseEvent(new RoutedEventArgs(ImportWizardPageViewEvents.ImportWizardPageViewLoadedEvent, this));
    }
}
