/*
 * Defines value-only attached properties for a Fluent InRibbonGallery's popup size, border,
 * content margin, "more" button title and drop-down button tooltip. None of them has a change
 * callback, so setting a value affects only the styles or templates that bind to it. The string
 * properties default to empty rather than null, and the Thickness properties default to new
 * instances created once at registration.
 */
using Fluent;
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// The viewport defaults are positive infinity for height, meaning no limit, and NaN for width,
    /// meaning unset; consumers must handle both values.
    /// </summary>
    public class FluentInRibbonGalleryAttachedProperties
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for PopupViewportHeight.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PopupViewportHeightProperty =
            DependencyProperty.RegisterAttached("PopupViewportHeight", typeof(double), typeof(FluentInRibbonGalleryAttachedProperties), new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Using a DependencyProperty as the backing store for PopupViewportWidth.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PopupViewportWidthProperty =
            DependencyProperty.RegisterAttached("PopupViewportWidth", typeof(double), typeof(FluentInRibbonGalleryAttachedProperties), new PropertyMetadata(double.NaN));

        /// <summary>
        /// An empty default lets bindings show nothing without null checks.
        /// </summary>
        public static readonly DependencyProperty MoreButtonTitleProperty =
            DependencyProperty.RegisterAttached("MoreButtonTitle", typeof(string), typeof(FluentInRibbonGalleryAttachedProperties), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to a one-unit border on each side.
        /// </summary>
        public static readonly DependencyProperty PopupBorderThicknessProperty =
            DependencyProperty.RegisterAttached("PopupBorderThickness", typeof(Thickness), typeof(FluentInRibbonGalleryAttachedProperties), new PropertyMetadata(new Thickness(1, 1, 1, 1)));

        /// <summary>
        /// Defaults to no margin.
        /// </summary>
        public static readonly DependencyProperty PopupContentMarginProperty =
            DependencyProperty.RegisterAttached("PopupContentMargin", typeof(Thickness), typeof(FluentInRibbonGalleryAttachedProperties), new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        /// <summary>
        /// The title and the description below form the tooltip pair, and both default to empty
        /// strings.
        /// </summary>
        public static readonly DependencyProperty DropDownButtonToolTipTitleProperty =
            DependencyProperty.RegisterAttached("DropDownButtonToolTipTitle", typeof(string), typeof(FluentInRibbonGalleryAttachedProperties), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DropDownButtonToolTipDescriptionProperty =
            DependencyProperty.RegisterAttached("DropDownButtonToolTipDescription", typeof(string), typeof(FluentInRibbonGalleryAttachedProperties), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The casts depend on WPF rejecting wrong-typed values in SetValue; a null string passes
        /// through both the setter and the getter.
        /// </summary>
        public static string GetMoreButtonTitle(DependencyObject obj)
        {
            return (string)obj.GetValue(MoreButtonTitleProperty);
        }

        public static void SetMoreButtonTitle(DependencyObject obj, string value)
        {
            obj.SetValue(MoreButtonTitleProperty, value);
        }

        public static double GetPopupViewportWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(PopupViewportWidthProperty);
        }

        public static void SetPopupViewportWidth(DependencyObject obj, double value)
        {
            obj.SetValue(PopupViewportWidthProperty, value);
        }

        public static double GetPopupViewportHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(PopupViewportHeightProperty);
        }

        public static void SetPopupViewportHeight(DependencyObject obj, double value)
        {
            obj.SetValue(PopupViewportHeightProperty, value);
        }

        public static Thickness GetPopupBorderThickness(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(PopupBorderThicknessProperty);
        }

        public static void SetPopupBorderThickness(DependencyObject obj, Thickness value)
        {
            obj.SetValue(PopupBorderThicknessProperty, value);
        }

        public static Thickness GetPopupContentMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(PopupContentMarginProperty);
        }

        public static void SetPopupContentMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(PopupContentMarginProperty, value);
        }

        public static string GetDropDownButtonToolTipTitle(DependencyObject obj)
        {
            return (string)obj.GetValue(DropDownButtonToolTipTitleProperty);
        }

        public static void SetDropDownButtonToolTipTitle(DependencyObject obj, string value)
        {
            obj.SetValue(DropDownButtonToolTipTitleProperty, value);
        }

        public static string GetDropDownButtonToolTipDescription(DependencyObject obj)
        {
            return (string)obj.GetValue(DropDownButtonToolTipDescriptionProperty);
        }

        /// <summary>
        /// Takes the description text, so the property always holds a string.
        /// </summary>
        public static void SetDropDownButtonToolTipDescription(DependencyObject obj, string value)
        {
            obj.SetValue(DropDownButtonToolTipDescriptionProperty, value);
        }
    }
}
