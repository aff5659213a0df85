/*
 * Lets XAML attach a list of resource dictionary URIs to any FrameworkElement and merges them into
 * that element's resources when it loads. Setting the property only subscribes to Loaded. The
 * Loaded handler unsubscribes itself, re-reads the current property value and adds one dictionary
 * per path in list order.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class MergeDictionariesBehavior
    {
        /// <summary>
        /// No default value is given, so elements without the property read null.
        /// </summary>
        public static readonly DependencyProperty ResourcePathsProperty =
            DependencyProperty.RegisterAttached(
                "ResourcePaths",
                typeof(IEnumerable<string>),
                typeof(MergeDictionariesBehavior),
                new PropertyMetadata(OnResourcePathsChanged));

        public static IEnumerable<string> GetResourcePaths(DependencyObject obj)
        {
            return (IEnumerable<string>)obj.GetValue(ResourcePathsProperty);
        }

        /// <summary>
        /// Accepts any IEnumerable, but only values that are also IEnumerable&lt;string&gt; trigger
        /// the Loaded subscription.
        /// </summary>
        public static void SetResourcePaths(DependencyObject obj, System.Collections.IEnumerable value)
        {
            obj.SetValue(ResourcePathsProperty, value);
        }

        private static void OnResourcePathsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is IEnumerable<string>)
            {
                if (d is FrameworkElement element)
                {
                    element.Loaded += Element_Loaded;
                }
            }
        }

        /// <summary>
        /// Uses the value present at load time, so a list replaced before Loaded is the one merged,
        /// and a null value merges nothing. For duplicate keys, a dictionary from a later path
        /// takes precedence over an earlier one.
        /// </summary>
        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            element.Loaded -= Element_Loaded;
            IEnumerable<string> resourcePaths = (IEnumerable<string>)element.GetValue(ResourcePathsProperty);
            foreach (var item in resourcePaths ?? new string[0])
            {
                ResourceDictionary resources = new ResourceDictionary();
                // Each path may be an absolute or a relative URI.
                resources.Source = new Uri(item, UriKind.RelativeOrAbsolute);
                element.Resources.MergedDictionaries.Add(resources);
            }
        }
    }
}
