/*
 * Polls the local clock every five seconds on a WPF dispatcher timer and raises date, hour and
 * minute events when the stored values stop matching. The constructor records the starting time,
 * so the first tick reports only real changes. The timer runs from ActivateInternal until
 * DeactivateInternal.
 */
using System;
using System.Windows.Threading;
using OfficeSuite.Organizer.Core.Services.Workers;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace GalreRex.Organizer.Shell.Services
{
	internal class TimeChangedService : BaseWorkerService, ITimeChangedService
	{
		private const int IntervalSeconds = 5;

		private readonly DispatcherTimer timer;

		private DateTime currentDate;

		private int currentMinute;

		private int currentHour;

		/// <inheritdoc />
		public event EventHandler<EventArgs> MinuteChanged;

		/// <inheritdoc />
		public event EventHandler<EventArgs> HourChanged;

		/// <inheritdoc />
		public event EventHandler<EventArgs> DateChanged;

		public TimeChangedService()
		{
			var now = DateTime.Now;
			this.currentDate = now.Date;
			this.currentHour = now.Hour;
			this.currentMinute = now.Minute;

			// A DispatcherTimer ticks on the dispatcher of the thread that creates it, so event
			// handlers run on that thread.
			this.timer = this.CreateTimer();
		}

		protected override void ActivateInternal()
		{
			this.timer.Start();
		}

		protected override void DeactivateInternal()
		{
			this.timer.Stop();
		}

		private DispatcherTimer CreateTimer()
		{
			var result = new DispatcherTimer(DispatcherPriority.Background)
						 {
							 Interval = TimeSpan.FromSeconds(IntervalSeconds),
						 };
			result.Tick += this.TimerOnTick;
			return result;
		}

		private void TimerOnTick(object sender, EventArgs e)
		{
			this.Update();
		}

		/// <summary>
		/// Checks run date, then hour, then minute, so a tick at 10:00:03 after a stored 09:59
		/// raises HourChanged before MinuteChanged. A change is seen up to five seconds late, and
		/// any mismatch fires its event, even when the clock is set back.
		/// </summary>
		private void Update()
		{
			var now = DateTime.Now;

			if (now.Date != this.currentDate.Date)
			{
				this.currentDate = now.Date;
				this.DateChanged?.Invoke(this, EventArgs.Empty);
			}

			if (this.currentHour != now.Hour)
			{
				this.currentHour = now.Hour;
				this.HourChanged?.Invoke(this, EventArgs.Empty);
			}

			if (this.currentMinute != now.Minute)
			{
				this.currentMinute = now.Minute;
				this.MinuteChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
