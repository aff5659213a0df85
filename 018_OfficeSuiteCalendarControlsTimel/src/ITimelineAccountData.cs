/*
 * Pairs a timeline account with the list of its timeline periods.
 */
namespace OfficeSuite.Calendar.Controls.Timeline;

using System.Collections.Generic;

public interface ITimelineAccountData
{
    ITimelineAccount Account { get; }
    List<TimelinePeriod> TimelinePeriods { get; }
}
