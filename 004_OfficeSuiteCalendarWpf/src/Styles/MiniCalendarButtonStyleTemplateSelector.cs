/*
 * Highlights the mini calendar button that covers the current moment and title-cases each calendar
 * button's text in place. Items that are not calendar buttons fall through to the base selector.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Calendar.Controls.Wpf;

namespace OfficeSuite.Calendar.Wpf.Styles
{
    internal class MiniCalendarButtonStyleTemplateSelector : StyleSelector
    {
        public Style DefaultStyle { get; set; }

        public Style TodayStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is CalendarButtonContent calendarButtonContent)
            {
                calendarButtonContent.Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(calendarButtonContent.Text!.ToLower());

                switch (calendarButtonContent.ButtonType)
                {
                    // Day buttons get TodayStyle when their date lies in the current year and
                    // month.
                    case CalendarButtonType.Day:
                        return calendarButtonContent.Date.Year != DateTime.Now.Year
                               || calendarButtonContent.Date.Month != DateTime.Now.Month ?
                               this.DefaultStyle :
                               this.TodayStyle;

                    // Month buttons get TodayStyle when their date lies in the current year.
                    case CalendarButtonType.Month:
                        return calendarButtonContent.Date.Year != DateTime.Now.Year ?
                               this.DefaultStyle :
                               this.TodayStyle;

                    // A year button counts as current when now falls strictly between its date and
                    // ten years later. A button dated at the start of a decade therefore matches
                    // while now is within that decade.
                    case CalendarButtonType.Year:
                        return calendarButtonContent.Date < DateTime.Now
                               && DateTime.Now < calendarButtonContent.Date.AddYears(10) ?
                               this.TodayStyle :
                               this.DefaultStyle;
                }
            }

            return base.SelectStyle(item, container);
        }
    }
}
