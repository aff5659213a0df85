/*
 * Ordered date buckets, from Today back to Older, plus None for no bucket.
 */
namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
    public enum DateGroupType
    {
        None,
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
