/*
 * Declares two attached properties that have no change callbacks, so setting one only stores a
 * value for other code to read. HasTwoLines defaults to true and ArrowCustomMargin to a zero
 * Thickness, and each has a static Get and Set pair that wraps GetValue and SetValue.
 */
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// Holds only static members; the type serves as the registered owner of both properties.
    /// </summary>
    public class TwoLineLabelAttachedProperties
    {
        public static readonly DependencyProperty HasTwoLinesProperty = DependencyProperty.RegisterAttached(
            name: "HasTwoLines",
            propertyType: typeof(bool),
            ownerType: typeof(TwoLineLabelAttachedProperties),
            defaultMetadata: new PropertyMetadata(true));

        public static readonly DependencyProperty ArrowCustomMarginProperty = DependencyProperty.RegisterAttached(
            name: "ArrowCustomMargin",
            propertyType: typeof(Thickness),
            ownerType: typeof(TwoLineLabelAttachedProperties),
            defaultMetadata: new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        public static Thickness GetArrowCustomMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(ArrowCustomMarginProperty);
        }

        public static void SetArrowCustomMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(ArrowCustomMarginProperty, value);
        }

        public static bool GetHasTwoLines(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasTwoLinesProperty);
        }

        public static void SetHasTwoLines(DependencyObject obj, bool value)
        {
            obj.SetValue(HasTwoLinesProperty, value);
        }
    }
}
