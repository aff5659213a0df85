/*
 * Gives the set of log types to show, as a Framework.LogType.
 */
namespace OfficeSuite.Organizer.Wpf.Configuration
{
    public interface ILoggerConfigSettings
    {
        Framework.LogType ShowLogTypes { get; }
    }
}
