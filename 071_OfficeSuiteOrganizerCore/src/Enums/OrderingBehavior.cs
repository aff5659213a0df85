namespace OfficeSuite.Organizer.Core.Enums
{
    /// <summary>
    /// Where a queued operation is placed. The last value also cancels running work that has the
    /// same priority.
    /// </summary>
    public enum OrderingBehavior
    {
        AddLast,
        Prepend,
        PrependAndCancelExecutingWithTheSamePriority
    }
}
