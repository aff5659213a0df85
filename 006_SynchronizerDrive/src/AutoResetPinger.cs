/*
 * Polls a connection checker on a fixed period until it reports a connection, then raises
 * Connected once and stops itself. Start launches a loop that runs in the background, tagged with
 * a new generation number. Stop only clears IsStarted, so a running loop notices at its next
 * check. The generation number lets a loop left over from an earlier run exit when Start is called
 * again before that loop woke.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace Synchronizer.Drive
{
    public class AutoResetPinger : IAutoResetPinger
    {
        // 10 seconds
        private const int DefaultPingPeriod = 10 * 1000;

        private readonly ILogger logger;
        private readonly IConnectionChecker connectionChecker;
        /// <summary>
        /// Incremented by each Start. A loop keeps going only while its own number is current, so
        /// after Stop and then Start, a loop still waiting in Task.Delay from the old run exits
        /// instead of polling beside the new one.
        /// </summary>
        private int generation;

        public AutoResetPinger(IConnectionChecker connectionChecker, ILogger logger)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.connectionChecker = connectionChecker ?? throw new ArgumentNullException(nameof(connectionChecker));
        }
        
        public event EventHandler Connected;

        public bool IsStarted { get; private set; }

        public void Start() => StartCore(DefaultPingPeriod);

        public void Start(int pingPeriod) => StartCore(pingPeriod);

        public void Stop() => IsStarted = false;

        protected virtual void OnConnected()
        {
            this.Connected?.Invoke(this, EventArgs.Empty);
        }

        private void StartCore(int pingPeriod)
        {
            if (IsStarted)
            {
                throw new InvalidOperationException("Start is called while AutoResetPinger is already running.");
            }

            IsStarted = true;

            Ping(pingPeriod, ++generation);
        }

        private async void Ping(int pingPeriod, int runGeneration)
        {
            while (IsStarted && runGeneration == generation)
            {
                if (this.connectionChecker.IsConnected())
                {
                    // Checked again because IsConnected can take a while; if Stop or a restart
                    // happened meanwhile, the late result raises no event.
                    if (IsStarted && runGeneration == generation)
                    {
                        this.OnConnected();
                        this.IsStarted = false;
                    }

                    return;
                }

                if (IsStarted)
                {
                    await Task.Delay(pingPeriod);
                }
            }
        }
    }
}
