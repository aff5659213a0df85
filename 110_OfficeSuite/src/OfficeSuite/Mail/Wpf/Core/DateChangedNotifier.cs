/*
 * Raises DateChanged when the local calendar date rolls over, by polling every five seconds on a
 * background-priority dispatcher timer. Activate seeds the current date before starting, so
 * nothing fires until the date really changes, and Deactivate stops the polling.
 */
using System;
using System.Windows.Threading;
using OfficeSuite.Mail.Common.Interfaces;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class DateChangedNotifier : IDateChangedNotifier, IActivatable
	{
		public event Action DateChanged;

		private DateTime currentDate;
		private DispatcherTimer timer;
		private const int intervalSeconds = 5;

		public DateChangedNotifier()
		{
			timer = new DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
			timer.Interval = TimeSpan.FromSeconds(intervalSeconds);
			timer.Tick += TimerOnTick;
		}

		private void TimerOnTick(object sender, EventArgs eventArgs)
		{
			DateTime now = DateTime.Now.Date;
			// Only dates are compared: a tick at 00:00:03 after one at 23:59:58 fires once, and
			// later ticks that day do not.
			if (now != currentDate.Date)
			{
				currentDate = now;
				DateChanged?.Invoke();
			}
		}

		public void Activate()
		{
			currentDate = DateTime.Now;
			timer.Start();
		}

		public void Deactivate()
		{
			timer.Stop();
		}
	}
}
