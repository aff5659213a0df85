/*
 * A WPF control exposing one DateTimePeriod as a dependency property with a null default, so the
 * value can be bound and set from templates.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class DateTimePeriodControl : Control
    {
        public static readonly DependencyProperty DateTimePeriodProperty =
            DependencyProperty.Register(nameof(DateTimePeriod), typeof(DateTimePeriod), typeof(DateTimePeriodControl), new PropertyMetadata(null));

        public DateTimePeriod DateTimePeriod
        {
            get => (DateTimePeriod)GetValue(DateTimePeriodProperty);
            set => SetValue(DateTimePeriodProperty, value);
        }
    }
}
