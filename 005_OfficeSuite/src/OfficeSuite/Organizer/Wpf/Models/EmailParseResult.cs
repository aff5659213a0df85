namespace OfficeSuite.Organizer.Wpf.Models
{
    /// <summary>
    /// Holds the parsing result when attempting to extract the non formatted email address to formatted email address.
    /// Input:  John Doe <john@example.com>
    /// Output: Name = "John Doe"
    ///         Address = "john@example.com"
    /// If needed, we can add here other fields that we could extract from the Input.
    /// For example, if the input would be more complex like:
    /// John Doe [30-03] <john@example.com>
    /// and we need to extract also the '30-03'
    /// </summary>
    public class EmailParseResult
    {
        /// <summary>
        /// Both start null and are set by whatever parses the input, so callers must handle either
        /// one being null.
        /// </summary>
        public string? Name { get; set; }
        public string? Address { get; set; }
    }
}
