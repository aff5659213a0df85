namespace OfficeSuite.Organizer.Core.Data
{
    /// <summary>
    /// The current existing keywords that are used in the application.
    /// </summary>
    public enum SpecialKeywords
    {
        /// <summary>
        /// If you want faster email search add the <code>Email</code> keyword
        /// </summary>
        Email
    }
}
