/*
 * Adapts PubNub's single logging hook to log4net's PubNub category; every message is written at
 * Info level, whatever its content.
 */
using PubnubApi;
using SynchronizerApp.Log;

using log4net;

namespace SynchronizerApp.Logging
{
    public class PubNubLogger : IPubnubLog
    {
        private readonly ILog logger;

        public PubNubLogger(ILogFactory factory)
        {
            logger = factory.GetLogger(LoggerType.PubNub);
        }

        public void WriteToLog(string logText)
        {
            logger.Info(logText);
        }
    }
}
