namespace QuareFen.Logging
{
    /// <summary>
    /// Tags under which a subsystem that spans several classes writes to the log.
    /// </summary>
    public static class LogTag
    {
        public const string PrintingTag = "Printing";
    }
}
