using Firebase.Cloud.Messaging.Engine;
using QuareFen.Logging;

namespace Firebase.Cloud.Messaging.Monitoring
{
    /// <summary>
    /// Records the client's traffic in the debug log, for diagnosing delivery.
    /// </summary>
    public class GCMStatsRecorder
    {
        private const string TAG = "GCMStats";

        public void RecordDataSentToWire(string appId, string receiverId, string messageId, int queuedSeconds)
        {
            Log.WriteDebug(TAG, $"Data message {messageId} of {appId} to {receiverId} written after {queuedSeconds} s in the queue.");
        }

        public void RecordNotifySendStatus(string appId, string receiverId, string messageId, MessageSendStatus status, int byteSize, int ttl)
        {
            Log.WriteDebug(TAG, $"Data message {messageId} of {appId} to {receiverId} ({byteSize} bytes, ttl {ttl} s): {status}.");
        }
    }
}
