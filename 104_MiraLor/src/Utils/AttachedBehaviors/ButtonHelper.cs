/*
 * Defines an attachable CornerRadius property, BorderCornerRadius, with a default radius of zero
 * on every corner. Nothing here applies it to a border. Templates or styles that bind to it read
 * it through the Get and Set accessors.
 */
using System.Windows;

namespace MiraLor.Utils.AttachedBehaviors
{
    public static class ButtonHelper
    {
        public static readonly DependencyProperty BorderCornerRadiusProperty = DependencyProperty.RegisterAttached("BorderCornerRadius", typeof(CornerRadius), typeof(ButtonHelper), new PropertyMetadata(new CornerRadius(0)));

        public static CornerRadius GetBorderCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(BorderCornerRadiusProperty);
        }

        public static void SetBorderCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(BorderCornerRadiusProperty, value);
        }
    }
}
