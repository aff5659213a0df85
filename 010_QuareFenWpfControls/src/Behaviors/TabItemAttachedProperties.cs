/*
 * Stores a header foreground brush and an item margin as attached properties on any
 * DependencyObject, with plain getters and setters and no change callbacks.
 */
using System.Windows;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// * Adds mvvm support for customizing the foreground of the tab header.
    /// </summary>
    public class TabItemAttachedProperties
    {
        /// <summary>
        /// Passing null metadata gives the property default metadata, so an unset HeaderForeground
        /// reads back as null rather than a brush.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty = DependencyProperty.RegisterAttached(
           "HeaderForeground", typeof(Brush), typeof(TabItemAttachedProperties), null);
       
        /// <summary>
        /// The default margin is a zero Thickness on all four sides.
        /// </summary>
        public static readonly DependencyProperty TabItemMarginProperty = DependencyProperty.RegisterAttached(
         "TabItemMargin", typeof(Thickness), typeof(TabItemAttachedProperties), new PropertyMetadata(new Thickness()));

        public static Brush GetHeaderForeground(DependencyObject obj) => (Brush)obj.GetValue(HeaderForegroundProperty);
        public static void SetHeaderForeground(DependencyObject obj, Brush value) => obj.SetValue(HeaderForegroundProperty, value);

        public static Thickness GetTabItemMargin(DependencyObject obj) => (Thickness)obj.GetValue(TabItemMarginProperty);
        public static void SetTabItemMargin(DependencyObject obj, Thickness value) => obj.SetValue(TabItemMarginProperty, value);
    }
}
