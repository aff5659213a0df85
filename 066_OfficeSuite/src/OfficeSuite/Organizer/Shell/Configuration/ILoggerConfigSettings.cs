using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Shell.Configuration
{
    public interface ILoggerConfigSettings
    {
        /// <summary>
        /// Which log types are shown, as a LogType value.
        /// </summary>
        LogType ShowLogTypes { get; }
    }
}
