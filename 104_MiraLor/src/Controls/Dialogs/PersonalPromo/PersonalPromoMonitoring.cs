/*
 * Watches IPersonalPromoAdmission.HasPersonalPromo with a one-shot timer and raises
 * PromoAvailabilityChanged whenever the value flips. Start records the current value as the
 * baseline. It then schedules the first check for the next time the UTC clock reaches
 * startupDate's time of day. Each check reads the value through the dispatcher, compares it with
 * the baseline and rearms the timer with checkIntervalMs. Stop clears isMonitoring, so a check
 * already in flight neither raises the event nor rearms.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;

namespace MiraLor.Controls.Dialogs.PersonalPromo
{
    public class PersonalPromoMonitoring : IPersonalPromoMonitoring
    {
        private readonly IPersonalPromoAdmission personalPromoAdmission;
        private readonly IDispatcher dispatcher;
        private readonly double checkIntervalMs;

        private System.Timers.Timer promoTimer;
        private bool oldHasPersonalPromo;
        private bool isMonitoring;

        /// <summary>
        /// Defaults the repeat interval to one day, 86,400,000 ms.
        /// </summary>
        public PersonalPromoMonitoring(IPersonalPromoAdmission personalPromoAdmission, IDispatcher dispatcher)
            : this(personalPromoAdmission, dispatcher, new TimeSpan(1,0,0,0).TotalMilliseconds)
        {

        }


        public PersonalPromoMonitoring(IPersonalPromoAdmission personalPromoAdmission, IDispatcher dispatcher, double checkIntervalMs)
        {
            this.personalPromoAdmission = personalPromoAdmission;
            this.dispatcher = dispatcher;
            this.checkIntervalMs = checkIntervalMs;
        }

        public event EventHandler PromoAvailabilityChanged;

        public void Start(DateTime startupDate)
        {
            oldHasPersonalPromo = personalPromoAdmission.HasPersonalPromo;

            TimeSpan checkDelayAfterAppStartup;
            TimeSpan utcSinceMidnight = DateTime.UtcNow.TimeOfDay;
            TimeSpan sinceMidnightStartDate = startupDate.TimeOfDay;

            // Startup at 08:00 and now 10:00 gives 24h - 2h = 22h, so the first check lands at
            // 08:00 the next day.
            if (utcSinceMidnight > sinceMidnightStartDate)
            {
                checkDelayAfterAppStartup = new TimeSpan(1, 0, 0, 0) -(utcSinceMidnight - sinceMidnightStartDate);
            }
            else if (utcSinceMidnight < sinceMidnightStartDate)
            {
                // Startup at 08:00 and now 06:00 gives a 2h wait until 08:00 today.
                checkDelayAfterAppStartup = sinceMidnightStartDate-utcSinceMidnight;
            }
            else
            {
                checkDelayAfterAppStartup = TimeSpan.FromMilliseconds(checkIntervalMs);
            }

            // Stops any timer from an earlier Start before it is replaced.
            promoTimer?.Stop();
            promoTimer = new System.Timers.Timer(checkDelayAfterAppStartup.TotalMilliseconds);
            promoTimer.Elapsed += PromoTimer_Elapsed;
            // With one-shot firing, the handler rearms the timer itself after each check.
            promoTimer.AutoReset = false;
            isMonitoring = true;
            promoTimer.Start();
        }

        public void Stop()
        {
            isMonitoring = false;
            promoTimer?.Stop();
        }

        protected void OnPromoAvailabilityChanged()
        {
            PromoAvailabilityChanged?.Invoke(this, EventArgs.Empty);
        }

        private async void PromoTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            promoTimer.Stop();

            // Elapsed fires on a pool thread, so the read is marshalled through the dispatcher.
            bool newHasPersonalPromo = await dispatcher.InvokeFuncAsync(() => personalPromoAdmission.HasPersonalPromo);

            // Stop may have been called during the await; returning here ends the cycle.
            if (!isMonitoring)
            {
                return;
            }

            if (oldHasPersonalPromo != newHasPersonalPromo)
            {
                oldHasPersonalPromo = newHasPersonalPromo;

                OnPromoAvailabilityChanged();
            }

            // The first delay was aligned to the time of day; later checks use the fixed interval.
            promoTimer.Interval = checkIntervalMs;
            promoTimer.Start();
        }
    }
}
