/*
 * Gives every day, month and year button of the mini calendar's year views one shared style and
 * rewrites their labels. Month buttons show a year, and year buttons show a two-line range
 * starting at that year. Years are taken from the localization service's calendar.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Calendar.Controls.Wpf;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Styles
{
    using CommonServiceLocator;

    internal class MiniCalendarYearButtonStyleTemplateSelector : StyleSelector
    {
        public Style ButtonStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is CalendarButtonContent calendarButtonContent && calendarButtonContent.Text != null)
            {
                var localizationService = ServiceLocator.Current.GetInstance<ILocalizationService>();

                var culture = localizationService.CultureInfo;

                // The button date is clamped into the range the calendar supports, because
                // Calendar.GetYear throws for dates outside it.
                long maxTicks = Math.Max(Math.Min(culture.DateTimeFormat.Calendar.MaxSupportedDateTime.Ticks, calendarButtonContent.Date.Ticks), culture.Calendar.MinSupportedDateTime.Ticks);

                var maxDate = new DateTime(maxTicks);

                calendarButtonContent.Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(calendarButtonContent.Text.ToLower());

                switch (calendarButtonContent.ButtonType)
                {
                    case CalendarButtonType.Day:

                        return this.ButtonStyle;

                    case CalendarButtonType.Month:
                        calendarButtonContent.Text = culture.DateTimeFormat.Calendar.GetYear(maxDate).ToString();

                        return this.ButtonStyle;

                    case CalendarButtonType.Year:
                        // The second line adds ten to the first, so for a start year Y the label
                        // reads Y above Y plus ten.
                        calendarButtonContent.Text = $"{culture.DateTimeFormat.Calendar.GetYear(maxDate)}\n{culture.DateTimeFormat.Calendar.GetYear(maxDate) + 10}";

                        return this.ButtonStyle;
                }
            }

            return base.SelectStyle(item, container);
        }
    }
}
