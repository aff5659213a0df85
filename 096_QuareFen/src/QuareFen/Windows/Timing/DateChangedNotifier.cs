using System;
using System.Threading;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Timing;

/// <summary>
/// Raises <see cref="DateChanged"/> when the local date changes: at midnight, and when the system
/// clock is set to another day.
/// </summary>
public class DateChangedNotifier : IDisposable
{
    private readonly IDateTimeProvider dateTimeProvider;
    private readonly ISystemEvents systemEvents;
    private readonly Timer timer;
    private DateTime currentDate;
    private bool started;

    public DateChangedNotifier(IDateTimeProvider dateTimeProvider, ISystemEvents systemEvents)
    {
        this.dateTimeProvider = dateTimeProvider ?? throw new ArgumentNullException(nameof(dateTimeProvider));
        this.systemEvents = systemEvents ?? throw new ArgumentNullException(nameof(systemEvents));
        timer = new Timer(_ => CheckDate());
    }

    public event EventHandler DateChanged;

    public void Start()
    {
        currentDate = dateTimeProvider.Now.Date;
        started = true;
        systemEvents.TimeChanged += OnTimeChanged;
        ScheduleNextMidnight();
    }

    public void Dispose()
    {
        if (started)
            systemEvents.TimeChanged -= OnTimeChanged;
        started = false;
        timer.Dispose();
    }

    private void OnTimeChanged(object sender, EventArgs e)
    {
        CheckDate();
    }

    private void CheckDate()
    {
        DateTime today = dateTimeProvider.Now.Date;
        if (today != currentDate)
        {
            currentDate = today;
            DateChanged?.Invoke(this, EventArgs.Empty);
        }
        ScheduleNextMidnight();
    }

    private void ScheduleNextMidnight()
    {
        if (!started)
            return;
        TimeSpan untilMidnight = dateTimeProvider.Now.Date.AddDays(1) - dateTimeProvider.Now;
        timer.Change(untilMidnight < TimeSpan.Zero ? TimeSpan.Zero : untilMidnight, Timeout.InfiniteTimeSpan);
    }
}
