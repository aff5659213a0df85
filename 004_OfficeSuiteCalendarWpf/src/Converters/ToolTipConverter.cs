/*
 * Builds a tooltip of the form "Header: text" for non-string values. The header is the localized
 * column name for the current sort type, and the text comes from a shared group-header helper.
 * Strings and null pass through unchanged.
 */
using CommonServiceLocator;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using OfficeStrings = OfficeSuite.Localization.Resources.OfficeStrings;

namespace OfficeSuite.Calendar.Wpf.Converters
{
    /// <summary>
    /// It derives from DependencyObject so that SortTypeProvider can be data-bound when the
    /// converter is declared as a resource.
    /// </summary>
    public class ToolTipConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// A single static helper is shared by every converter instance.
        /// </summary>
        private static GroupHeaderTextConverterHelper groupHeaderTextConverterHelper = new GroupHeaderTextConverterHelper();

        public static readonly DependencyProperty SortTypeProviderProperty = DependencyProperty.Register(nameof(SortTypeProvider), typeof(ISortTypeProvider), typeof(ToolTipConverter), new PropertyMetadata());
        public ISortTypeProvider SortTypeProvider
        {
            get { return (ISortTypeProvider)GetValue(SortTypeProviderProperty); }
            set { SetValue(SortTypeProviderProperty, value); }
        }

        /// <summary>
        /// The service is resolved from the service locator when each converter instance is
        /// constructed.
        /// </summary>
        ILocalizationService localization = ServiceLocator.Current.GetInstance<ILocalizationService>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = value;
            // String values are assumed to be formatted already and are returned as they are. Any
            // other non-null value needs SortTypeProvider to be set before Convert runs.
            if (value is string == false && value != null)
            {
                var sortType = SortTypeProvider.SortType;
                var header = GetHeaderGroupName(sortType);
                result = $"{header}: {groupHeaderTextConverterHelper.GetGroupHeaderText(sortType, value)}";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A sort type not listed here gets an empty name, so the tooltip becomes ": text" with no
        /// header.
        /// </summary>
        private string GetHeaderGroupName(SortType sortType)
        {
            string name = string.Empty;
            if (sortType == SortType.StartDate)
            {
                name = OfficeStrings.OSM_CalendarSearchViewStartDateColumn;
            }
            else if (sortType == SortType.EndDate)
            {
                name = OfficeStrings.OSM_CalendarSearchViewEndDateColumn;
            }
            else if (sortType == SortType.Summary)
            {
                name = OfficeStrings.OSM_CalendarSearchViewSummaryColumn;
            }
            else if (sortType == SortType.Location)
            {
                name = OfficeStrings.OSM_CalendarSearchViewLocationColumn;
            }
            else if (sortType == SortType.AppointmentType)
            {
                name = OfficeStrings.OSM_CalendarSearchViewAppointmentTypeColumn;
            }
            else if (sortType == SortType.AppointmentStatus)
            {
                name = OfficeStrings.OSM_CalendarSearchViewStatusColumn;
            }
            return name;
        }
    }
}
