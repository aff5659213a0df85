/*
 * Date buckets ordered from the furthest future to the oldest past, so Today is 8 and Older is 16;
 * None is 0.
 */
namespace OfficeSuite.Organizer.Wpf.DataVirtualization.Groups;

public enum DateGroupType
{
    None,
    BeyondNextMonth,
    NextMonth,
    LaterThisMonth,
    ThreeWeeksAway,
    TwoWeeksAway,
    NextWeek,
    Tomorrow,
    Today,
    Yesterday,
    DayOfWeek,
    OneWeekAgo,
    TwoWeeksAgo,
    ThreeWeeksAgo,
    EarlierThisMonth,
    LastMonth,
    Older
}
