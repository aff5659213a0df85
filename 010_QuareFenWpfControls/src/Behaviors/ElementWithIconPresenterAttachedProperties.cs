using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// Holds attached properties that define the behaviour of an ElementWithIconPresenter.
    /// </summary>
    public class ElementWithIconPresenterAttachedProperties
    {
        /// <summary>
        /// Identifies the ElementWithIconPresenterAttachedProperties.SmallIconSize avalon dependency property.
        /// </summary>
        public static readonly DependencyProperty SmallIconSizeProperty = DependencyProperty.RegisterAttached(
            "SmallIconSize",
            typeof(Size),
            typeof(ElementWithIconPresenterAttachedProperties),
            new PropertyMetadata(new Size(20, 20)));

        /// <summary>
        /// Identifies the ElementWithIconPresenterAttachedProperties.LargeIconSize avalon dependency property.
        /// </summary>
        public static readonly DependencyProperty LargeIconSizeProperty = DependencyProperty.RegisterAttached(
            "LargeIconSize",
            typeof(Size),
            typeof(ElementWithIconPresenterAttachedProperties),
            new PropertyMetadata(new Size(36, 36)));

        /// <summary>
        /// Identifies the ElementWithIconPresenterAttachedProperties.IconRotationAngle avalon dependency property.
        /// </summary>
        public static readonly DependencyProperty IconRotationAngleProperty = DependencyProperty.RegisterAttached(
            "IconRotationAngle",
            typeof(double),
            typeof(ElementWithIconPresenterAttachedProperties),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Gets how much the icon for the ElementWithIconPresenter should be rotated, in degrees.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <returns>Returns a double representing how much the icon should be rotated in degrees.</returns>
        public static double GetIconRotationAngle(DependencyObject obj)
        {
            return (double)obj.GetValue(IconRotationAngleProperty);
        }

        /// <summary>
        /// Sets how much the icon for the ElementWithIconPresenter should be rotated, in degrees.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <param name="value">A double representing how much the icon should be rotated in degrees.</param>
        public static void SetIconRotationAngle(DependencyObject obj, double value)
        {
            obj.SetValue(IconRotationAngleProperty, value);
        }

        /// <summary>
        /// Gets the size of the icon for the ElementWithIconPresenter when the IconSize is set to IconSize.Large.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <returns>Returns the size of the icon when the icon size is set as large.</returns>
        public static Size GetLargeIconSize(DependencyObject obj)
        {
            return (Size)obj.GetValue(LargeIconSizeProperty);
        }

        /// <summary>
        /// Sets the size of the icon for the ElementWithIconPresenter when the IconSize is set to IconSize.Large.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <param name="value">The desired large size of the icon.</param>
        public static void SetLargeIconSize(DependencyObject obj, Size value)
        {
            obj.SetValue(LargeIconSizeProperty, value);
        }

        /// <summary>
        /// Gets the size of the icon for the ElementWithIconPresenter when the IconSize is set to IconSize.Small.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <returns>Returns the size of the icon when the icon size is set as small.</returns>
        public static Size GetSmallIconSize(DependencyObject obj)
        {
            return (Size)obj.GetValue(SmallIconSizeProperty);
        }

        /// <summary>
        /// Sets the size of the icon for the ElementWithIconPresenter when the IconSize is set to IconSize.Small.
        /// </summary>
        /// <param name="obj">The DependencyObject.</param>
        /// <param name="value">The desired small size of the icon.</param>
        public static void SetSmallIconSize(DependencyObject obj, Size value)
        {
            obj.SetValue(SmallIconSizeProperty, value);
        }
    }
}
