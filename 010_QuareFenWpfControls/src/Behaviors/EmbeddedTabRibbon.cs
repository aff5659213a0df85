using System;
using System.Windows;
using System.Windows.Media;
using Fluent;
using QuareFen.Wpf.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// Closes any open Fluent <see cref="IDropDownControl"/> rendered inside a host whose
    /// <see cref="EmbeddedTabContent.Deactivated"/> event fires, preventing an open popup
    /// from staying visible after the embedding host loses activation.
    /// Attach to the root Fluent <c>Ribbon</c> of an embedded tab UserControl.
    /// </summary>
    public static class EmbeddedTabRibbon
    {
        /// <summary>
        /// Identifies the EmbeddedTabRibbon.AutoDismissDropDowns attached dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoDismissDropDownsProperty =
            DependencyProperty.RegisterAttached(
                "AutoDismissDropDowns",
                typeof(bool),
                typeof(EmbeddedTabRibbon),
                new PropertyMetadata(false, OnAutoDismissDropDownsChanged));

        /// <summary>
        /// This private store for the per-ribbon delegate lets Unsubscribe remove exactly the
        /// handler that was added to the static event.
        /// </summary>
        private static readonly DependencyProperty HandlerProperty =
            DependencyProperty.RegisterAttached(
                "Handler",
                typeof(EventHandler),
                typeof(EmbeddedTabRibbon),
                new PropertyMetadata(null));

        /// <summary>Sets the attached property value.</summary>
        public static void SetAutoDismissDropDowns(DependencyObject element, bool value)
        {
            element.SetValue(AutoDismissDropDownsProperty, value);
        }

        /// <summary>Gets the attached property value.</summary>
        public static bool GetAutoDismissDropDowns(DependencyObject element)
        {
            return (bool)element.GetValue(AutoDismissDropDownsProperty);
        }

        private static void OnAutoDismissDropDownsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = d as FrameworkElement;
            if (ribbon == null)
            {
                return;
            }

            // The handler is subscribed at once if the ribbon is already loaded, because Loaded
            // will not fire again in that case.
            if ((bool)e.NewValue)
            {
                ribbon.Loaded += OnRibbonLoaded;
                ribbon.Unloaded += OnRibbonUnloaded;
                if (ribbon.IsLoaded)
                {
                    Subscribe(ribbon);
                }
            }
            else
            {
                ribbon.Loaded -= OnRibbonLoaded;
                ribbon.Unloaded -= OnRibbonUnloaded;
                // Disabling also unsubscribes immediately, so a ribbon that is still loaded stops
                // reacting.
                Unsubscribe(ribbon);
            }
        }

        private static void OnRibbonLoaded(object sender, RoutedEventArgs e)
        {
            Subscribe((FrameworkElement)sender);
        }

        /// <summary>
        /// Unsubscribing on unload matters because Deactivated is static: the handler's closure
        /// would otherwise keep an unloaded ribbon alive and keep acting on it.
        /// </summary>
        private static void OnRibbonUnloaded(object sender, RoutedEventArgs e)
        {
            Unsubscribe((FrameworkElement)sender);
        }

        private static void Subscribe(FrameworkElement ribbon)
        {
            // This guard stops a double subscription when Loaded fires again, or when the property
            // is enabled on a ribbon that is already loaded.
            if (ribbon.GetValue(HandlerProperty) != null)
            {
                return;
            }

            EventHandler handler = (sender, args) => OnHostDeactivated(ribbon);
            ribbon.SetValue(HandlerProperty, handler);
            EmbeddedTabContent.Deactivated += handler;
        }

        private static void Unsubscribe(FrameworkElement ribbon)
        {
            var handler = ribbon.GetValue(HandlerProperty) as EventHandler;
            if (handler != null)
            {
                EmbeddedTabContent.Deactivated -= handler;
                ribbon.ClearValue(HandlerProperty);
            }
        }

        private static void OnHostDeactivated(FrameworkElement ribbon)
        {
            // Only dismiss drop-downs while the ribbon is hosted in a tab host.
            if (!EmbeddedTabContent.IsInTabHostContext)
            {
                return;
            }

            CloseOpenDropDowns(ribbon);
        }

        private static void CloseOpenDropDowns(DependencyObject root)
        {
            // Set IsDropDownOpen = false directly and synchronously on every open drop-down
            // found in the visual tree below the given root.
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                var dropDownControl = child as IDropDownControl;
                // Open drop-downs are closed, and the recursion still continues into their
                // children, so nested drop-downs inside the visual tree are closed too.
                if (dropDownControl != null && dropDownControl.IsDropDownOpen)
                {
                    dropDownControl.IsDropDownOpen = false;
                }

                CloseOpenDropDowns(child);
            }
        }
    }
}
