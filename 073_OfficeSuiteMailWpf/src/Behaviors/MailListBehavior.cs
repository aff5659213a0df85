/*
 * Declares two attached properties that only store values and have no change callbacks: a bool
 * flag that defaults to false and a Brush that defaults to Brushes.Black, for styles and bindings
 * to read.
 */
using System.Windows;
using System.Windows.Media;

namespace OfficeSuite.Mail.Wpf.Behaviors
{
    class MailListBehavior
    {
        /// <summary>
        /// The registered name is the field name without "Property", so BelongToQueryList and
        /// DoesntBelongToQueryBrush, which match the Get and Set accessors XAML looks for.
        /// </summary>
        public static readonly DependencyProperty BelongToQueryListProperty =
            DependencyProperty.RegisterAttached(nameof(BelongToQueryListProperty).Replace("Property", ""), typeof(bool),
            typeof(MailListBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty DoesntBelongToQueryBrushProperty =
            DependencyProperty.RegisterAttached(nameof(DoesntBelongToQueryBrushProperty).Replace("Property", ""), typeof(Brush),
            typeof(MailListBehavior), new PropertyMetadata(Brushes.Black));

        public static bool GetBelongToQueryList(DependencyObject obj)
        {
            return (bool)obj.GetValue(BelongToQueryListProperty);
        }

        public static void SetBelongToQueryList(DependencyObject obj, bool value)
        {
            obj.SetValue(BelongToQueryListProperty, value);
        }

        public static Brush GetDoesntBelongToQueryBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(DoesntBelongToQueryBrushProperty);
        }

        public static void SetDoesntBelongToQueryBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(DoesntBelongToQueryBrushProperty, value);
        }
    }
}
