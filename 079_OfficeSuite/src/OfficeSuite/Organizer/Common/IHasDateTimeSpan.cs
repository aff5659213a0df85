/*
 * Exposes a span of date and time whose TimeSpan property is a DateTimeSpan, not System.TimeSpan.
 */
namespace OfficeSuite.Organizer.Common;

public interface IHasDateTimeSpan
{
    DateTimeSpan TimeSpan { get; }
}
