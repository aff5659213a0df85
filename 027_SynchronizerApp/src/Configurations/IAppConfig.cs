/*
 * Read-only log file paths for the three loggers plus the build type, which LogFactory uses to
 * choose appenders.
 */
using MiraLor;

namespace SynchronizerApp.Configurations
{
    public interface IAppConfig
    {
        string SynchronizerLogFileName { get; }

        string PubNubLogFileName { get; }

        string FirebaseLogFileName { get; }

        BuildType BuildType { get; }
    }
}
