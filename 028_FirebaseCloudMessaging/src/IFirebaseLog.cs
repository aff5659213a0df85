namespace Firebase.Cloud.Messaging
{
    /// <summary>
    /// Where the push-messaging client writes what it does: each program hands in its own log.
    /// </summary>
    public interface IFirebaseLog
    {
        void Error(string logText);

        void Info(string logText);

        void Warn(string logText);
    }
}
