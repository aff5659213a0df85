/*
 * Defines value-only attached properties for a Fluent ribbon: minimize and maximize button
 * tooltips, an IsActive flag and an extra UIElement slot. None of them has a change callback, so
 * each value matters only to styles or templates that bind to it.
 */
using Fluent;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class FluentRibbonAttachedProperties
    {
        public static readonly DependencyProperty MinimizeButtonToolTipProperty =
            DependencyProperty.RegisterAttached("MinimizeButtonToolTip", typeof(string), typeof(FluentRibbonAttachedProperties), new PropertyMetadata(null));

        /// <summary>
        /// The name is registered with a lowercase "tip", unlike MinimizeButtonToolTip, and XAML
        /// must use each spelling exactly as registered.
        /// </summary>
        public static readonly DependencyProperty MaximizeButtonTooltipProperty =
            DependencyProperty.RegisterAttached("MaximizeButtonTooltip", typeof(string), typeof(FluentRibbonAttachedProperties), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so a ribbon counts as active until this is set to false.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(FluentRibbonAttachedProperties), new PropertyMetadata(true));

        /// <summary>
        /// Holds a UIElement instance; an element can have only one visual parent, so one instance
        /// should not be placed in two templates at once.
        /// </summary>
        public static readonly DependencyProperty AdditionalContentProperty =
            DependencyProperty.RegisterAttached("AdditionalContent", typeof(UIElement), typeof(FluentRibbonAttachedProperties), new PropertyMetadata(null));

        public static UIElement GetAdditionalContent(DependencyObject obj)
        {
            return (UIElement)obj.GetValue(AdditionalContentProperty);
        }

        public static void SetAdditionalContent(DependencyObject obj, UIElement value)
        {
            obj.SetValue(AdditionalContentProperty, value);
        }

        public static bool GetIsActive(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(DependencyObject obj, bool value)
        {
            obj.SetValue(IsActiveProperty, value);
        }

        public static string GetMinimizeButtonToolTip(DependencyObject obj)
        {
            return (string)obj.GetValue(MinimizeButtonToolTipProperty);
        }

        public static void SetMinimizeButtonToolTip(DependencyObject obj, string value)
        {
            obj.SetValue(MinimizeButtonToolTipProperty, value);
        }

        public static string GetMaximizeButtonTooltip(DependencyObject obj)
        {
            return (string)obj.GetValue(MaximizeButtonTooltipProperty);
        }

        public static void SetMaximizeButtonTooltip(DependencyObject obj, string value)
        {
            obj.SetValue(MaximizeButtonTooltipProperty, value);
        }
    }
}
