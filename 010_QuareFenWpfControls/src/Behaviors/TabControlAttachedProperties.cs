/*
 * Declares attached properties meant for TabControls and their headers: a header background,
 * header panel margins for horizontal and vertical strips, a single-tab flag and an element that
 * supplies an adorner layer. No property has a change callback, so setting one only stores the
 * value for whatever reads it. SideBarPopupAdornerBehavior reads AdornerLayerProvider from the
 * nearest parent TabControl when that behavior is attached.
 */
using System.Windows;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Behaviors;

public class TabControlAttachedProperties
{
    /// <summary>
    /// One transparent brush instance is the default header background for every object that has no
    /// value set.
    /// </summary>
    private static readonly SolidColorBrush defaultHeaderbackground
        = new(Colors.Transparent);

    public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.RegisterAttached(
        "HeaderBackground", typeof(Brush), typeof(TabControlAttachedProperties), new PropertyMetadata(defaultHeaderbackground));

    public static readonly DependencyProperty HorizontalStripHeadersPanelMarginProperty = DependencyProperty.RegisterAttached(
        "HorizontalStripHeadersPanelMargin", typeof(Thickness), typeof(TabControlAttachedProperties), new PropertyMetadata(new Thickness()));

    public static readonly DependencyProperty VerticalStripHeadersPanelMarginProperty = DependencyProperty.RegisterAttached(
        "VerticalStripHeadersPanelMargin", typeof(Thickness), typeof(TabControlAttachedProperties), new PropertyMetadata(new Thickness()));

    /// <summary>
    /// Holds the element that SideBarPopupAdornerBehavior passes to AdornerLayer.GetAdornerLayer;
    /// if it is unset or yields no layer, that behavior throws a NullReferenceException when it
    /// attaches.
    /// </summary>
    public static readonly DependencyProperty AdornerLayerProviderProperty = DependencyProperty.RegisterAttached(
        "AdornerLayerProvider", typeof(FrameworkElement), typeof(TabControlAttachedProperties), new PropertyMetadata(null));

    /// <summary>
    /// Defaults to true, so objects that never set it return true from GetHideSingleTab.
    /// </summary>
    public static readonly DependencyProperty HideSingleTabProperty = DependencyProperty.RegisterAttached(
        "HideSingleTab", typeof(bool), typeof(TabControlAttachedProperties), new PropertyMetadata(true));

    public static bool GetHideSingleTab(DependencyObject obj) => (bool)obj.GetValue(HideSingleTabProperty);
    public static void SetHideSingleTab(DependencyObject obj, bool value) => obj.SetValue(HideSingleTabProperty, value);

    public static Brush GetHeaderBackground(DependencyObject obj) => (Brush)obj.GetValue(HeaderBackgroundProperty);
    public static void SetHeaderBackground(DependencyObject obj, Brush value) => obj.SetValue(HeaderBackgroundProperty, value);

    public static Thickness GetVerticalStripHeadersPanelMargin(DependencyObject obj) => (Thickness)obj.GetValue(VerticalStripHeadersPanelMarginProperty);
    public static void SetVerticalStripHeadersPanelMargin(DependencyObject obj, Thickness value) => obj.SetValue(VerticalStripHeadersPanelMarginProperty, value);

    public static Thickness GetHorizontalStripHeadersPanelMargin(DependencyObject obj) => (Thickness)obj.GetValue(HorizontalStripHeadersPanelMarginProperty);
    public static void SetHorizontalStripHeadersPanelMargin(DependencyObject obj, Thickness value) => obj.SetValue(HorizontalStripHeadersPanelMarginProperty, value);

    public static FrameworkElement GetAdornerLayerProvider(DependencyObject obj) => (FrameworkElement)obj.GetValue(AdornerLayerProviderProperty);
    public static void SetAdornerLayerProvider(DependencyObject obj, FrameworkElement value) => obj.SetValue(AdornerLayerProviderProperty, value);
}
