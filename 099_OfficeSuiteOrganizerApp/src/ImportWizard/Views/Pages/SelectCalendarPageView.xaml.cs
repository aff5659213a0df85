/*
 * Shows the calendar selection page and, once loaded, raises the shared page-loaded event to the
 * hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.App.ImportWizard.Views.Events;

namespace OfficeSuite.Organizer.App.ImportWizard.Views.Pages;

/// <summary>
/// Interaction logic for SelectCalendarPageView.xaml
/// </summary>
public partial class SelectCalendarPageView : UserControl
{
    public SelectCalendarPageView()
    {
        InitializeComponent();
        Loaded += SelectCalendarPageView_Loaded;
    }

    private void SelectCalendarPageView_Loaded(object sender, RoutedEventArgs e)
    {
        // The event bubbles only after the view is attached to the window, which Loaded
        // guarantees.
        RaiseEvent(new RoutedEventArgs(ImportWizardPageViewEvents.ImportWizardPageViewLoadedEvent, this));
    }
}
