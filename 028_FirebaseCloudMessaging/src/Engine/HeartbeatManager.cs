using System;
using System.Threading;
using Firebase.Cloud.Messaging.Base;
using McsProto;

namespace Firebase.Cloud.Messaging.Engine
{
    /// <summary>
    /// Keeps a logged-in connection proven alive: at each interval it sends a heartbeat, and when
    /// nothing at all came back since the last one it asks for the connection to be reset. The
    /// interval is the server's, else the shortest one that the client asked for, else the default.
    /// </summary>
    public class HeartbeatManager : IDisposable
    {
        private static readonly TimeSpan DefaultInterval = TimeSpan.FromMinutes(15);

        private readonly SequencedTaskRunner taskRunner;
        private readonly IFirebaseLog log;
        private Timer timer;
        private SendHeartbeat sendHeartbeat;
        private ReconnectCallback reconnect;
        private bool waitingForAck;
        private int serverIntervalMs;
        private int clientIntervalMs;

        public HeartbeatManager(SequencedTaskRunner taskRunner, IFirebaseLog log)
        {
            this.taskRunner = taskRunner;
            this.log = log;
        }

        public void Start(SendHeartbeat sendHeartbeat, ReconnectCallback reconnect)
        {
            Stop();
            this.sendHeartbeat = sendHeartbeat;
            this.reconnect = reconnect;
            waitingForAck = false;
            TimeSpan interval = GetInterval();
            timer = new Timer(_ => taskRunner.Post(OnTimer), null, interval, interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        /// <summary>
        /// Anything received proves the connection alive.
        /// </summary>
        public void OnHeartbeatAcked()
        {
            waitingForAck = false;
        }

        public void UpdateHeartbeatConfig(HeartbeatConfig config)
        {
            if (config.IntervalMs > 0)
            {
                serverIntervalMs = config.IntervalMs;
                if (timer != null)
                {
                    TimeSpan interval = GetInterval();
                    timer.Change(interval, interval);
                }
            }
        }

        /// <summary>
        /// 0 leaves the choice to the server and the default.
        /// </summary>
        public void SetClientHeartbeatIntervalMs(int intervalMs)
        {
            clientIntervalMs = intervalMs;
        }

        public bool HasClientHeartbeatInterval() => clientIntervalMs > 0;

        public int GetClientHeartbeatIntervalMs() => clientIntervalMs;

        public void Dispose()
        {
            Stop();
        }

        private TimeSpan GetInterval()
        {
            if (serverIntervalMs > 0)
            {
                return TimeSpan.FromMilliseconds(serverIntervalMs);
            }

            return clientIntervalMs > 0 ? TimeSpan.FromMilliseconds(clientIntervalMs) : DefaultInterval;
        }

        private void OnTimer()
        {
            if (timer == null)
            {
                return;
            }

            if (waitingForAck)
            {
                log.Warn("No answer to the last heartbeat, resetting connection.");
                Stop();
                reconnect(ConnectionResetReason.HEARTBEAT_FAILURE);
                return;
            }

            waitingForAck = true;
            sendHeartbeat();
        }
    }
}
