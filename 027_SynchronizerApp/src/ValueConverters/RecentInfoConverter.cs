/*
 * Turns a recent-file status and a UTC timestamp into a localized relative-time label. Convert
 * picks the created or edited key set, and GetInfo chooses a phrase by age: now, a minute,
 * minutes, an hour, hours, or a date once the UTC day differs. StatusKeys only bundles the six
 * resource keys per status.
 */
namespace SynchronizerApp.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Synchronizer.Storage;
    using Synchronizer.Storage.Enumerations;
    using OfficeSuite.Localization;

    public class RecentInfoConverter : IMultiValueConverter
    {
        /// <summary>
        /// Constructor arguments map by position to the Now, MinuteAgo, MinutesAgo, HourAgo,
        /// HoursAgo and Older slots, so the key order matters.
        /// </summary>
        private static readonly StatusKeys AddedKeys = new StatusKeys(
                "OSS_RecentCreatedNow",
                "OSS_RecentCreatedMinuteAgo",
                "OSS_RecentCreatedMinutesAgo",
                "OSS_RecentCreatedHourAgo",
                "OSS_RecentCreatedHoursAgo",
                "OSS_RecentCreatedOn");

        private static readonly StatusKeys EditedKeys = new StatusKeys(
                "OSS_RecentEditedNow",
                "OSS_RecentEditedMinuteAgo",
                "OSS_RecentEditedMinutesAgo",
                "OSS_RecentEditedHourAgo",
                "OSS_RecentEditedHoursAgo",
                "OSS_RecentEditedOn");

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs exactly two values of the expected runtime types; any other shape returns
            // DoNothing.
            if (values.Length == 2)
            {
                if (values[0] is RecentStatus && values[1] is DateTime)
                {
                    RecentStatus status = (RecentStatus) values[0];
                    DateTime accessedUtc = (DateTime) values[1];

                    // Every status other than Added uses the edited phrasing, not only an edited
                    // one.
                    var keys = (status == RecentStatus.Added) ? AddedKeys : EditedKeys;
                    string info = this.GetInfo(accessedUtc, keys);
                    return info;
                }
            }

            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns a single DoNothing however many target types are requested.
            return new object[] { Binding.DoNothing };
        }

        private string GetInfo(DateTime accessedUtc, StatusKeys keys)
        {
            // accessedUtc must already be UTC, since nothing converts it before the subtraction or
            // the same-day test.
            DateTime now = DateTime.UtcNow;

            string info;

            if (this.AreFallingInSameDay(accessedUtc, now))
            {
                // A future timestamp gives a negative difference, which falls into the "now"
                // branch.
                var diff = now - accessedUtc;

                if (diff.TotalMinutes < 1)
                {
                    info = LocalizersRegistry.Localize(keys.Now);
                }
                else if (diff.TotalMinutes < 2)
                {
                    info = LocalizersRegistry.Localize(keys.MinuteAgo);
                }
                else if (diff.TotalMinutes < 60)
                {
                    // Minutes is the minutes component, which here equals whole minutes because
                    // the difference is under an hour; 5 min 40 s shows 5.
                    info = string.Format(LocalizersRegistry.Localize(keys.MinutesAgo), diff.Minutes);
                }
                else if (diff.TotalHours < 2)
                {
                    // Anything from 60 up to 120 minutes reads as one hour ago.
                    info = LocalizersRegistry.Localize(keys.HourAgo);
                }
                else
                {
                    // The cast truncates: 5 h 59 min shows 5.
                    info = string.Format(LocalizersRegistry.Localize(keys.HoursAgo), (int)diff.TotalHours);
                }
            }
            else
            {
                // Example: an entry from 23:50 UTC yesterday, viewed at 00:10 UTC, is only 20
                // minutes old but still shows a local date.
                string date = accessedUtc.ToLocalTime().ToShortDateString();
                info = string.Format(LocalizersRegistry.Localize(keys.Older), date);
            }

            return info;
        }

        private bool AreFallingInSameDay(DateTime date1, DateTime date2)
        {
            // Year plus day-of-year identifies a calendar day; the DateTime Kind of either value
            // is not checked.
            return (date1.Year == date2.Year && date1.DayOfYear == date2.DayOfYear);
        }

        /// <summary>
        /// Immutable holder for one status's six resource keys.
        /// </summary>
        private class StatusKeys
        {
            public StatusKeys(string now, string minuteAgo, string minutesAgo, string hourAgo, string hoursAgo, string older)
            {
                this.Now = now;
                this.MinuteAgo = minuteAgo;
                this.MinutesAgo = minutesAgo;
                this.HourAgo = hourAgo;
                this.HoursAgo = hoursAgo;
                this.Older = older;
            }

            public string Now { get; }

            public string MinuteAgo { get; }

            public string MinutesAgo { get; }

            public string HourAgo { get; }

            public string HoursAgo { get; }

            public string Older { get; }
        }
    }
}
