/*
 * Declares the attached flag IsRangeBackgroundVisible for use on list boxes.
 */
using System.Windows;

namespace PDFCommon.Behaviors
{
    public static class ListBoxAttachedBehaviors
    {
        /// <summary>
        /// The default is false and there is no change callback, so setting the flag only stores
        /// it; any effect comes from whatever reads it.
        /// </summary>
        public static readonly DependencyProperty IsRangeBackgroundVisibleProperty =
            DependencyProperty.RegisterAttached(
            "IsRangeBackgroundVisible",
            typeof(bool),
            typeof(ListBoxAttachedBehaviors),
            new PropertyMetadata(false));

        public static bool GetIsRangeBackgroundVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRangeBackgroundVisibleProperty);
        }

        public static void SetIsRangeBackgroundVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRangeBackgroundVisibleProperty, value);
        }
    }
}
