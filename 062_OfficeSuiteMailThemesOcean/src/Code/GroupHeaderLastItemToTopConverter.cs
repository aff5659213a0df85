/*
 * Computes a group header's height for a schedule view from a multi-binding. It starts from the
 * header height in the fourth value. When the first value is a GroupHeader whose appointment items
 * have actual ranges containing the date in the third value, it adds the first item's height once
 * for each such item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Mail.Themes.Ocean.Code
{
    /// <summary>
    /// Controls logic that determines the top offset for the last group header item.
    /// </summary>
    public class GroupHeaderLastItemToTopConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-double height returns DependencyProperty.UnsetValue, so the binding
            // uses its fallback instead of a computed height.
            if (!(values[3] is double groupHeaderHeight))
            {
                return DependencyProperty.UnsetValue;
            }
            _ = values[4];

            GroupHeader groupHeader = values[0] as GroupHeader;
            if (groupHeader == null)
            {
                // If the first value is not a GroupHeader, no items can be counted, so the bound
                // height is returned unchanged.
                return groupHeaderHeight;
            }

            IEnumerable<IAppointment> groupAppointments = groupHeader.Items.Cast<IAppointment>();

            List<IAppointment> appointmentList = groupAppointments?.ToList();

            List<AppointmentItem> itemsInThisGroup = groupHeader.__AppointmentItems.ToList();

            if (itemsInThisGroup != null && itemsInThisGroup.Any())
            {
                // This is a direct cast, so the third binding value must be a DateTime.
                DateTime groupDateStart = (DateTime)values[2];

                int extraItemsCount = itemsInThisGroup.Count(a => a.ActualRange.Contains(groupDateStart));
                if (extraItemsCount > 0)
                {
                    // Every item is treated as having the first item's height. For example, a
                    // header of 20 with two items covering the start, each 15 tall, gives 20 + 2 *
                    // 15 = 50.
                    groupHeaderHeight += extraItemsCount * itemsInThisGroup
                            .Select(a => a.ActualHeight)
                            .First();
                }
            }

            return groupHeaderHeight;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
