namespace OfficeSuite.Organizer.Core.EventArguments
{
    /// <summary>
    /// Represents the power mode
    /// </summary>
    public enum PowerModes 
    {
        /// <summary>
        /// Explicit values keep the numbering stable. Zero is not a defined mode.
        /// </summary>
        Resume = 1,
        StatusChange = 2,
        Suspend = 3
    }
}
