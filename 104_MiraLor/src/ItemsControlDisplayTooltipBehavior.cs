/*
 * Declares an attached true/false flag for an ItemsControl, false by default; no change callback
 * is registered, so setting it only stores the value for other code to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    public class ItemsControlDisplayTooltipBehavior
    {
        public static readonly DependencyProperty HasToolTipProperty =
           DependencyProperty.RegisterAttached("HasToolTip", typeof(bool), typeof(ItemsControlDisplayTooltipBehavior),
           new PropertyMetadata(false));

        public static bool GetHasToolTip(ItemsControl obj)
        {
            return (bool)obj.GetValue(HasToolTipProperty);
        }

        public static void SetHasToolTip(ItemsControl obj, bool value)
        {
            obj.SetValue(HasToolTipProperty, value);
        }
    }
}
