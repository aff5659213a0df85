/*
 * Declares one bubbling routed event that import-wizard page views raise once loaded, so the
 * hosting window can react through a single handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.ImportWizard.Views.Events;

internal static class ImportWizardPageViewEvents
{
    public static event RoutedEventHandler ImportWizardPageViewLoaded;
    public static readonly RoutedEvent ImportWizardPageViewLoadedEvent =
        EventManager.RegisterRoutedEvent("ImportWizardPageViewLoaded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UserControl));
}
