/*
 * Holds calendar ribbon state. Each read of the event or meeting notification returns a new
 * CreateEventNotification, with HasAttendees set only for meetings, and the nullable
 * ScheduleViewType is stored through SetProperty.
 */
using OfficeSuite.Calendar.Wpf.ScheduleView.Data;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Calendar.Wpf.ViewModels;

public class CalendarRibbonBarViewModel : RibbonBarViewModelBase
{
    private ScheduleViewType? scheduleViewType;

    public override CreateEventNotification NewEventNotification
    {
        get { return new CreateEventNotification() { }; }
    }

    public override CreateEventNotification NewMeetingNotification
    {
        get { return new CreateEventNotification() { HasAttendees = true }; }
    }

    public ScheduleViewType? ScheduleViewType
    {
        get { return scheduleViewType; }
        set { SetProperty(ref scheduleViewType, value); }
    }
}
