/*
 * Adapts the Firebase messaging library's logging interface to the log4net logger for the Firebase
 * category, passing each message on at the same level.
 */
using Firebase.Cloud.Messaging;

using log4net;

namespace SynchronizerApp.Log
{
    public class FirebaseLogger : IFirebaseLog
    {
        private readonly ILog logger;

        public FirebaseLogger(ILogFactory factory)
        {
            logger = factory.GetLogger(LoggerType.Firebase);
        }

        public void Error(string logText)
        {
            logger.Error(logText);
        }

        public void Info(string logText)
        {
            logger.Info(logText);
        }

        public void Warn(string logText)
        {
            logger.Warn(logText);
        }
    }
}
