/*
 * Chooses styles for the days grid of the mini calendar: date, today, week name and week number
 * buttons each get their own style. Date and today buttons also have their text replaced by the
 * day of month. Buttons with null text and items that are not calendar buttons go to the base
 * selector.
 */
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using OfficeSuite.Calendar.Controls.Wpf;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Styles
{
    internal class MiniCalendarDayButtonStyleTemplateSelector : StyleSelector
    {
        public Style DateStyle { get; set; }

        public Style TodayStyle { get; set; }

        public Style WeekNameStyle { get; set; }

        public Style WeekNumberStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is CalendarButtonContent calendarButtonContent && calendarButtonContent.Text != null)
            {
                // The localization service is resolved through the global service locator on every
                // selection. Its culture, not the thread culture, drives the day numbers.
                var localizationService = ServiceLocator.Current.GetInstance<ILocalizationService>();

                var culture = localizationService.CultureInfo;

                calendarButtonContent.Text = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(calendarButtonContent.Text.ToLower());

                switch (calendarButtonContent.ButtonType)
                {
                    case CalendarButtonType.Date:
                        // GetDayOfMonth uses the culture's own calendar, so under a non-Gregorian
                        // calendar the shown number can differ from the Gregorian day.
                        calendarButtonContent.Text = culture.DateTimeFormat.Calendar.GetDayOfMonth(calendarButtonContent.Date).ToString();

                        return this.DateStyle;

                    case CalendarButtonType.Today:
                        calendarButtonContent.Text = culture.DateTimeFormat.Calendar.GetDayOfMonth(calendarButtonContent.Date).ToString();

                        return this.TodayStyle;

                    case CalendarButtonType.WeekName:
                        return this.WeekNameStyle;

                    case CalendarButtonType.WeekNumber:
                        return this.WeekNumberStyle;
                }
            }

            return base.SelectStyle(item, container);
        }
    }
}
