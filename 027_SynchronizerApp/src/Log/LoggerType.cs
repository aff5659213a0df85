/*
 * Selects one of the three loggers from ILogFactory, each with its own log file.
 */
namespace SynchronizerApp.Log
{
    public enum LoggerType
    {
        Synchronizer,
        PubNub,
        Firebase,
    }
}
