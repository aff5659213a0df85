/*
 * Repeatedly checks a connection until one check succeeds, then raises Connected once and stops
 * itself. Start and Stop only flip IsStarted and bump a generation counter. The loop runs in the
 * background and rechecks both after every await, so a stale loop from an earlier Start exits
 * rather than running beside a new one. Failed checks are logged or ignored and retried after the
 * ping period.
 */
namespace Synchronizer.Drive
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using QuareFen.Core.Contracts.Interfaces;

    using OfficeSuite.BrivoVia.Contracts;

    public class AutoResetBrivoViaPinger : IAutoResetBrivoViaPinger
    {
        /// <summary>
        /// In milliseconds; used as the Task.Delay between failed attempts.
        /// </summary>
        private const int DefaultPingPeriod = 10000;

        private readonly IConnect connect;
        private readonly ILogger logger;

        private int generation;

        public AutoResetBrivoViaPinger(IConnect connect, ILogger logger)
        {
            this.connect = connect ?? throw new ArgumentNullException(nameof(connect));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public event EventHandler Connected;

        public bool IsStarted { get; private set; }

        public void Start()
        {
            this.StartCore(DefaultPingPeriod);
        }

        public void Start(int pingPeriod)
        {
            this.StartCore(pingPeriod);
        }

        public void Stop()
        {
            this.IsStarted = false;
        }

        protected virtual void OnConnected()
        {
            this.Connected?.Invoke(this, EventArgs.Empty);
        }

        private void StartCore(int pingPeriod)
        {
            // Only one loop may run; once Stop or a successful check clears IsStarted, Start may
            // be called again.
            if (this.IsStarted)
            {
                throw new InvalidOperationException($"{nameof(this.Start)} is called while {nameof(AutoResetBrivoViaPinger)} is already running.");
            }

            this.IsStarted = true;
            this.generation++;

            this.PingBrivoVia(pingPeriod);
        }

        /// <summary>
        /// Fire-and-forget: Start returns at the first await, with no task to observe.
        /// </summary>
        private async void PingBrivoVia(int pingPeriod)
        {
            var current = this.generation;
            while (this.IsStarted && current == this.generation)
            {
                try
                {
                    await this.connect.CheckConnectEnabled(CancellationToken.None);

                    // State may have changed during the await; stopping after the event makes the
                    // pinger fire at most once per Start.
                    if (this.IsStarted && current == this.generation)
                    {
                        this.OnConnected();
                        this.IsStarted = false;
                    }
                }
                catch (System.Net.WebException)
                {
                    // gets here when there is no internet connection on the device.
                }
                catch (Exception ex)
                {
                    this.logger.LogError("Ping failed: ", ex);
                }

                if (this.IsStarted && current == this.generation)
                {
                    await Task.Delay(pingPeriod);
                }
            }
        }
    }
}
