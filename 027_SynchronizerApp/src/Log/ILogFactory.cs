/*
 * Hands out the log4net logger for a LoggerType; LogFactory implements this.
 */
using log4net;

namespace SynchronizerApp.Log
{
    public interface ILogFactory
    {
        ILog GetLogger(LoggerType type);
    }
}
