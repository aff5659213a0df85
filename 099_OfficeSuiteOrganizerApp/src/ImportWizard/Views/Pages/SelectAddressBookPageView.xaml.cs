/*
 * Shows the address book page and, when loaded, bubbles the shared page-loaded event up to the
 * hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.App.ImportWizard.Views.Events;

namespace OfficeSuite.Organizer.App.ImportWizard.Views.Pages;

/// <summary>
/// Interaction logic for SelectAddressBookPageView.xaml
/// </summary>
public partial class SelectAddressBookPageView : UserControl
{
    public SelectAddressBookPageView()
    {
        InitializeComponent();
        Loaded += SelectAddressBookPageView_Loaded;
    }

    private void SelectAddressBookPageView_Loaded(object sender, RoutedEventArgs e)
    {
        // Waiting for Loaded means the view is attached to the window, so the bubbling event can
        // reach it.
        RaiseEvent(new RoutedEventArgs(ImportWizardPageViewEvents.ImportWizardPageViewLoadedEvent, this));
    }
}
