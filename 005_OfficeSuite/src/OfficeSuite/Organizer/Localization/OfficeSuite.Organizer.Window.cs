/*
 * Gives each Occurrence a UTC span and a count of calendar days, and binds a ResourceManagerBase
 * to the OfficeStrings resources and their shared culture.
 */
using System.Globalization;
using System.Resources;
using QuareFen.Core;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common;

internal static class OccurrenceExtensions
{
    public static DateTimeSpan GetSpanUtc(this Occurrence occurrence)
    {
        // All-day spans are returned as stored, while timed ones have both ends passed through
        // FromLocalToUtcTimeZone.
        if (occurrence.AllDayEvent is false)
        {
            return new(
                occurrence.TimeSpan.Start.FromLocalToUtcTimeZone(),
                occurrence.TimeSpan.End.FromLocalToUtcTimeZone());
        }

        return occurrence.TimeSpan;
    }

    /// <summary>
    /// A nonzero whole-day span that starts at midnight counts exactly, so 00:00 on day 1 to 00:00
    /// on day 3 gives 2; otherwise the date difference plus one, so 10:00 to 12:00 on one day gives
    /// 0 + 1 = 1.
    /// </summary>
    public static int GetDurationDays(this Occurrence occurrence)
    {
        var occurrenceDurationDays = (occurrence.TimeSpan.End.Date - occurrence.TimeSpan.Start.Date).Days;
        var occurrenceTimeSpan = occurrence.TimeSpan.End - occurrence.TimeSpan.Start;
        if (occurrenceTimeSpan.TotalHours % 24 == 0 &&
            occurrence.TimeSpan.Start.TimeOfDay == TimeSpan.FromHours(0) &&
            occurrenceTimeSpan.Ticks != 0)
        {
            return occurrenceDurationDays;
        }

        return occurrenceDurationDays + 1;
    }
}

namespace OfficeSuite.Organizer.Localization
{
    public class MailResourceManager : ResourceManagerBase
    {
        public override CultureInfo CultureInfo
        {
            get => OfficeStrings.Culture;
            // Setting the culture here changes OfficeStrings.Culture itself, so every reader of
            // OfficeStrings sees it.
            set => OfficeStrings.Culture = value;
        }

        protected override ResourceManager ResourceManager => OfficeStrings.ResourceManager;
    }
}
