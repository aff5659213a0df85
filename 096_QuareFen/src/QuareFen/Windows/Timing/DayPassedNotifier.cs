using System;
using System.Threading;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Timing;

/// <summary>
/// Raises <see cref="TimePassed"/> each time another whole day has passed since a start time
/// (24 hours, 48 hours, … after it).
/// </summary>
public class DayPassedNotifier : IDisposable
{
    private readonly DateTime startDate;
    private readonly IDateTimeProvider dateTimeProvider;
    private readonly Timer timer;

    public DayPassedNotifier(DateTime startDate, IDateTimeProvider dateTimeProvider)
    {
        this.startDate = startDate;
        this.dateTimeProvider = dateTimeProvider ?? throw new ArgumentNullException(nameof(dateTimeProvider));
        timer = new Timer(_ => OnDayPassed());
    }

    public event EventHandler TimePassed;

    public void Start()
    {
        ScheduleNext();
    }

    public void Dispose()
    {
        timer.Dispose();
    }

    private void OnDayPassed()
    {
        TimePassed?.Invoke(this, EventArgs.Empty);
        ScheduleNext();
    }

    private void ScheduleNext()
    {
        DateTime now = dateTimeProvider.Now;
        int daysPassed = now < startDate ? 0 : (int)(now - startDate).TotalDays;
        TimeSpan untilNext = startDate.AddDays(daysPassed + 1) - now;
        timer.Change(untilNext, Timeout.InfiniteTimeSpan);
    }
}
