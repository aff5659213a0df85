namespace OfficeSuite.Framework
{
    /// <summary>
    /// The settings of a <see cref="Log4NetLogger"/> (the Organizer's LoggerFactory fills them from its global settings).
    /// </summary>
    public class LoggerSettings
    {
        /// <summary>
        /// The size of one file before it rolls over.
        /// </summary>
        public int MaxLogFileSizeInMBytes { get; set; } = 5;

        public string LogFileName { get; set; }

        /// <summary>
        /// The folder that a relative LogFileName lies in; empty when LogFileName is a full path.
        /// </summary>
        public string LogDirectory { get; set; } = string.Empty;

        /// <summary>
        /// Entries are written in their order on the thread pool, so the caller does not wait for the file.
        /// </summary>
        public bool AsyncWrites { get; set; }
    }
}
