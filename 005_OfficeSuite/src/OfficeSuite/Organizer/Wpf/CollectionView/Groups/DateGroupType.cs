/*
 * Date buckets for grouping list items, declared from the furthest future through today down to
 * Older, with None first as the default value.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView.Groups
{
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
}
