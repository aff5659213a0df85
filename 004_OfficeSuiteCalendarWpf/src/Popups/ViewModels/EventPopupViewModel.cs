/*
 * Pairs one occurrence, wrapped in the same OccurrencePopupViewModel the list popup uses, with the
 * schedule view model, so a single-event popup can bind to both.
 */
using OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.Popups.ViewModels;

public class EventPopupViewModel : BindableBase
{
    public EventPopupViewModel(IApplication application, Occurrence occurrence, ScheduleViewModel2 scheduleViewModel)
    {
        this.OccurrenceViewModel = new OccurrencePopupViewModel(application, occurrence);
        this.ScheduleViewModel = scheduleViewModel;
    }

    public OccurrencePopupViewModel OccurrenceViewModel { get; }

    public ScheduleViewModel2 ScheduleViewModel { get; }
}
