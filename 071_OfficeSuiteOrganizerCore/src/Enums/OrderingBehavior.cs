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
        PrependAndCancelExecutingWithTheSamePriority,
        /// <summary>
        /// Takes the place of a waiting operation of the same priority that does the same work (an equal command), or
        /// goes last when none waits.
        /// </summary>
        ReplacePending
    }
}
