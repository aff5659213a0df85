/*
 * Decides whether a schedule group shows a "more appointments" label by comparing the occurrences
 * on the group's start date with the appointment items actually drawn there. As a side effect it
 * writes the hidden count and a Canvas.Top position onto the TextBlock passed in the bindings. A
 * null header, a group with no items or missing appointment items all give Collapsed.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using OfficeSuite.Framework;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.Converters
{
    public class GroupHeaderToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool hasAppointmentsNotVisibleInTheCurrentGroup = false;
            GroupHeader groupHeader = values[0] as GroupHeader;
            List<IAppointment> appointmentsInThisGroup = (groupHeader?.Items)?.Cast<IAppointment>().ToList();
            ObservableCollection<AppointmentItem> appointmentItems = groupHeader?.__AppointmentItems;

            if (appointmentsInThisGroup != null && appointmentsInThisGroup.Any() && appointmentItems != null)
            {
                // The multi-binding order matters: values[0] is the GroupHeader, values[1] the
                // group start, values[3] a double base offset and values[4] the TextBlock to fill.
                DateTime groupDateStart = (DateTime)values[1];

                List<Occurrence> occurrencesInGroup = appointmentsInThisGroup.GetAppointmentOccurences(groupDateStart).ToList();
                var appointmentsVisibleInGroup = appointmentItems.Count(a => a.ActualRange.Contains(groupDateStart));

                // An item counts as visible only if its ActualRange contains groupDateStart, so
                // occurrences with no drawn item make this true.
                hasAppointmentsNotVisibleInTheCurrentGroup = appointmentsVisibleInGroup < occurrencesInGroup.Count;

                if (hasAppointmentsNotVisibleInTheCurrentGroup)
                {
                    var appItem = appointmentItems.FirstOrDefault();
                    // Falls back to the header's TimeRulerPixelLength when no item exists or the
                    // first one has not been measured yet (height 0).
                    double appItemHeight = (appItem != null) && (appItem.ActualHeight > 0) ? appItem.ActualHeight : groupHeader.TimeRulerPixelLength;
                    
                    var offset = (double) values[3];
                    var textControl = values[4] as TextBlock;

                    var localizationTemplate = Application.Current.Resources["OSM_CalendarAppointmentsThatDoNotFitInTheRectangle"];
                    var localized = localizationTemplate as MiraLor.LString;
                    string strTemplate = localized?.Value ?? localizationTemplate.ToString();
                    // The template may be an LString resource, whose Value is used, or any other
                    // object, whose ToString is used; its placeholder receives the hidden count.
                    textControl.Text = string.Format(strTemplate, occurrencesInGroup.Count - appointmentsVisibleInGroup);

                    // Places the label below the visible items. For example, with 5 occurrences, 3
                    // visible items, a height of 20 and a base offset of 10, the text shows 2 and
                    // its top becomes 10 + 3 * 20 = 70.
                    offset += appointmentsVisibleInGroup * appItemHeight;
                    textControl.SetValue(Canvas.TopProperty, offset);

                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
