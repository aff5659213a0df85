/*
 * Declares an attached bool property, false by default, that marks any UIElement as showing the
 * selected date. The static Get and Set pair lets both XAML and code read and write it.
 */
using System.Windows;

namespace GalreRex.Calendar.Wpf.Controls
{
    public static class CalendarButtonMetaInfo
    {
        public static readonly DependencyProperty IsSelectedDateProperty =
            DependencyProperty.RegisterAttached("IsSelectedDate", typeof (bool),
                typeof (CalendarButtonMetaInfo), new FrameworkPropertyMetadata(false));

        public static void SetIsSelectedDate(UIElement element, bool value)
        {
            element.SetValue(IsSelectedDateProperty, value);
        }

        public static bool GetIsSelectedDate(UIElement element)
        {
            return (bool) element.GetValue(IsSelectedDateProperty);
        }
    }
}
