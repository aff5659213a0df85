using System.ComponentModel;
using System.Globalization;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    /// <summary>
    /// Raises PropertyChanged when the configured language changes, so bound text and calendar
    /// rules can refresh.
    /// </summary>
    public interface ILocalizationService : INotifyPropertyChanged
    {
        /// <summary>
        /// The ISO 639-1 language code, as configured in the UI app settings.
        /// </summary>
        string LanguageCode { get; }

        /// <summary>
        /// Used to lay out weeks in calendar views instead of reading the thread culture.
        /// </summary>
        DayOfWeek FirstDayOfWeek { get; }

        CalendarWeekRule FirstWeekOfYear { get; }

        CultureInfo CultureInfo { get; }

        string Localize(string key);
    }
}
