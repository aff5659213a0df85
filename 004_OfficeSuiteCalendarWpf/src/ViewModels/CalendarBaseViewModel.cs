using System;
using OfficeSuite.Calendar.Controls.Wpf;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels;

/// <summary>
/// Base of the calendar's month pane view models: the date it points at, the range it shows and
/// how it shows it.
/// </summary>
public abstract class CalendarBaseViewModel : BindableBase
{
    private DateTime currentDate = DateTime.Today;
    private DateTimeSpan visibleRange;
    private DisplayMode displayMode;

    protected CalendarBaseViewModel(ITimeChangedService timeChangedService)
    {
        TimeChangedService = timeChangedService;
    }

    protected ITimeChangedService TimeChangedService { get; }

    public DateTime CurrentDate
    {
        get => currentDate;
        set => SetProperty(ref currentDate, value);
    }

    public DateTimeSpan VisibleRange
    {
        get => visibleRange;
        set => SetProperty(ref visibleRange, value);
    }

    public DisplayMode DisplayMode
    {
        get => displayMode;
        set => SetProperty(ref displayMode, value);
    }
}
