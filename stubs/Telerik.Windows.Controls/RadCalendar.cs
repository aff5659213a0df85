// Stand-in for Telerik UI for WPF's month calendar (RadCalendar), which no registry serves here: only the members the suite
// calls, on WPF's Calendar. The suite's calendar controls (004's CustomCalendar) name it in OfficeSuite.Calendar.Controls.Wpf.
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Markup;

namespace OfficeSuite.Calendar.Controls.Wpf
{
    /// <summary>
    /// A month calendar on the WPF one: Culture sets its language and first day of the week; MoveNext and MovePrev move
    /// the shown month, year or decade one step.
    /// </summary>
    public class RadCalendar : System.Windows.Controls.Calendar
    {
        private CultureInfo culture;

        public CultureInfo Culture
        {
            get => culture;
            set
            {
                culture = value;
                if (value != null)
                {
                    Language = XmlLanguage.GetLanguage(value.IetfLanguageTag);
                    FirstDayOfWeek = value.DateTimeFormat.FirstDayOfWeek;
                }
            }
        }

        public void MoveNext() => Move(1);

        public void MovePrev() => Move(-1);

        private void Move(int step)
        {
            var shown = DisplayDate;
            DisplayDate = DisplayMode switch
            {
                CalendarMode.Year => shown.AddYears(step),
                CalendarMode.Decade => shown.AddYears(10 * step),
                _ => shown.AddMonths(step),
            };
        }
    }
}
