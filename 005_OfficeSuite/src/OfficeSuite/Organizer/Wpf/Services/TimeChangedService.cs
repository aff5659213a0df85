/*
 * Polls the local clock every five seconds on a background-priority dispatcher timer while the
 * worker is active. It raises DateChanged, HourChanged and MinuteChanged when that part of the
 * time differs from the last value seen. The baseline is captured in the constructor and only
 * moves forward inside Update. A change that happened while the worker was inactive is therefore
 * reported on the first tick after activation.
 */
using System;
using System.Windows.Threading;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services.Workers;

namespace OfficeSuite.Organizer.Wpf.Services
{
    internal class TimeChangedService :
        BaseWorkerService, ITimeChangedService
    {
        /// <summary>
        /// Polling period in seconds. A change of minute can be reported up to about five seconds
        /// late.
        /// </summary>
        private const int IntervalSeconds = 5;

        private readonly DispatcherTimer timer;

        private DateTime currentDate;
        private int currentMinute;
        private int currentHour;

        public event EventHandler<EventArgs> MinuteChanged;
        public event EventHandler<EventArgs> HourChanged;
        public event EventHandler<EventArgs> DateChanged;

        public TimeChangedService()
        {
            var now = DateTime.Now;
            currentDate = now.Date;
            currentHour = now.Hour;
            currentMinute = now.Minute;
            timer = CreateTimer();
        }

        protected override void ActivateInternal()
        {
            timer.Start();
        }

        protected override void DeactivateInternal()
        {
            timer.Stop();
        }

        private DispatcherTimer CreateTimer()
        {
            // Background priority means ticks wait behind higher-priority dispatcher work.
            // Handlers run on the dispatcher thread that created the timer.
            var t = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromSeconds(IntervalSeconds)
            };
            t.Tick += TimerOnTick;
            return t;
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            Update();
        }

        /// <summary>
        /// At midnight all three events fire in one tick, in date, hour, minute order. Each stored
        /// value is updated before its event is raised. Changes are detected by inequality, so a
        /// clock set backwards is reported as well.
        /// </summary>
        private void Update()
        {
            var now = DateTime.Now;
            if (now.Date != currentDate.Date)
            {
                currentDate = now.Date;
                DateChanged?.Invoke(this, EventArgs.Empty);
            }

            if (currentHour != now.Hour)
            {
                currentHour = now.Hour;
                HourChanged?.Invoke(this, EventArgs.Empty);
            }

            if (currentMinute != now.Minute)
            {
                currentMinute = now.Minute;
                MinuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
