/*
 * Shows a read-only one-day schedule for the event carried by a mail calendar item, moving to its
 * date and selecting its occurrence. The constructor sets the account context, view definition and
 * read-only mode, looks up the matching stored calendar event to choose the date, and then starts
 * an asynchronous load that selects the occurrence once it finishes. GetCalendarEvent works on
 * stored event datasets and GetOccurrence on the loaded Items, but both match by Uid and
 * recurrence id, prefer folders of the current principal, and on Graph accounts retry with an
 * instance-dated component id. Later reloads that touch the selected occurrence's component
 * reapply the selection.
 */
namespace OfficeSuite.Mail.Wpf.ScheduleView.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using OfficeSuite.Calendar.Common.Enums;
    using OfficeSuite.Calendar.Core;
    using OfficeSuite.Calendar.Core.Adapters.ToReccurrenceCalculations;
    using OfficeSuite.Calendar.Core.Messages;
    using OfficeSuite.Calendar.Core.Services;
    using OfficeSuite.Calendar.Core.Sync.Protocols.Graph;
    using OfficeSuite.Calendar.Storage.Data;
    using OfficeSuite.Calendar.Storage.Entities;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Common;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Controls.ScheduleView;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Core.Interfaces;
    using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
    using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions;
    using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
    using OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels;
    using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
    using OfficeSuite.Settings;
    using ICalendar = OfficeSuite.Organizer.Core.Interfaces.ICalendar;
    using ICalendarEvent = OfficeSuite.Organizer.Core.Interfaces.ICalendarEvent;

    public class MailScheduleViewModel : OrganizerScheduleViewModel
    {
        /// <summary>
        /// Passed to the base constructor as its load buffer count, here zero days.
        /// </summary>
        private const int loadBufferCountInDays = 0;

        private readonly OneDayViewDefinition oneDayViewDefinition;
        private readonly Account account;
        private readonly ICalendar calendar;

        /// <summary>
        /// Cancels inline creation of occurrences while the view is read-only, which the
        /// constructor turns on.
        /// </summary>
        protected override Task CreatingInlineOccurrence(CancellableData data)
        {
            if (IsReadOnly)
            {
                data.Cancel = true;
            }
            return Task.CompletedTask;
        }

        public MailScheduleViewModel(
            Account account,
            ICalendar calendar,
            IDaysViewModel daysViewModel,
            ILogger logger,
            IApplication application,
            IDispatcher dispatcher,
            IOccurrenceLoader occurrenceLoader,
            IAppointmentSelectionInfoFactory appointmentSelectionInfoFactory,
            IScheduleViewAccountContext activeAccountContext,
            IAppointmentDataCreatorService calendarEventCreatorService,
            IAppointmentDataEditorService calendarEventEditorService,
            ILocalizationService localizationService,
            IEventToRecurrenceFactory eventToRecurrenceFactory,
            IOverlappingOccurrencesService overlappingOccurrencesService,
            IApplicationSettingsRepository applicationSettingsRepository,
            ICalendarDatasetEventListener calendarDatasetEventListener)
            : base(logger, application, dispatcher, occurrenceLoader, appointmentSelectionInfoFactory, activeAccountContext,
                  calendarEventCreatorService, calendarEventEditorService, localizationService, eventToRecurrenceFactory,
                  overlappingOccurrencesService, applicationSettingsRepository, calendarDatasetEventListener, loadBufferCountInDays)
        {
            this.account = account;
            this.calendar = calendar;
            activeAccountContext.ActiveAccount = account;
            DaysView = daysViewModel;
            oneDayViewDefinition = new OneDayViewDefinition(daysViewModel, this, localizationService);
            ViewDefinition = oneDayViewDefinition;
            LoadFromAllFolders = true;
            IsReadOnly = true;

            // A stored event's StartDateTime is converted from UTC to local time unless the event
            // is all-day, whose start is used unchanged.
            CalendarEvent calendarEvent = GetCalendarEvent();
            if (calendarEvent != null)
            {
                DateTime start = calendarEvent.StartDateTime;
                if (!calendarEvent.IsAllDay)
                {
                    start = start.FromUtcToLocalTimeZone();
                }
                GoToDateTime(start);
            }
            else if (Event?.DtStart.HasValue == true)
            {
                // Without a stored event, the invitation's own DtStart is used as is, with no
                // time-zone conversion.
                GoToDateTime(Event.DtStart.Value);
            }

            // The load is started without being awaited, so the constructor returns at once; the
            // logger is cast to the interface Forget takes.
            LoadFromViewAndSelectEvent().Forget((QuareFen.Core.Contracts.Interfaces.ILogger)logger);
        }

        /// <summary>
        /// First event of the calendar carried by the mail, or null when it has none; every access
        /// re-runs FirstOrDefault on calendar.Events.
        /// </summary>
        public ICalendarEvent Event
        {
            get
            {
                return calendar.Events.FirstOrDefault();
            }
        }

        /// <summary>
        /// Kept so OnLoadedFromView can tell whether a reload concerns the selected occurrence and
        /// reselect it.
        /// </summary>
        private Occurrence SelectedOccurrence { get; set; }

        protected override void OnVisibleDaysChanged(IReadOnlyList<DateOnly> oldDays, IReadOnlyList<DateOnly> days)
        {
            base.OnVisibleDaysChanged(oldDays, days);
            // DaysView recomputes the selected period from the old and new visible days, so the
            // selection follows the shifted view.
            SelectedPeriod = DaysView.GetUpdatedSelectionPeriod(SelectedPeriod, oldDays, days);
        }

        /// <summary>
        /// GetOccurrence searches Items, so selection has to wait until LoadFromView has completed.
        /// </summary>
        private async Task LoadFromViewAndSelectEvent()
        {
            await LoadFromView();
            SelectItemAndScrollToView();
        }

        private void SelectItemAndScrollToView()
        {
            // When nothing matches, SelectedItems keeps its previous content but
            // SelectedOccurrence becomes null, which also stops OnLoadedFromView from reselecting.
            SelectedOccurrence = GetOccurrence();
            if (SelectedOccurrence != null)
            {
                // Scrolls by occurrence Id and replaces any existing selection with this single
                // occurrence.
                ScrollToOccurrence = SelectedOccurrence.Id;
                SelectedItems.Clear();
                SelectedItems.Add(SelectedOccurrence);
            }
        }

        /// <summary>
        /// Returns null when the account is not a calendar account or the calendar has no event.
        /// </summary>
        private CalendarEvent GetCalendarEvent()
        {
            CalendarEvent calendarEvent = null;
            HashSet<ulong> currentPrincipalFolderIds = null;
            ICalendarAccount calendarAccount = application.GetAccount<ICalendarAccount>(account);
            if (calendarAccount != null && Event != null)
            {
                // Ids of folders whose IsCurrentPrincipal is set; datasets and occurrences in
                // these folders win when several match.
                currentPrincipalFolderIds = calendarAccount.Folders.GetFolders()
                    .Where(f => f.IsCurrentPrincipal)
                    .Select(f => f.Id)
                    .ToHashSet();
                // Event is dereferenced here; the check above ensures the invitation has an
                // event.
                long recurrenceId = Event.GetRecurrenceId();
                calendarEvent = GetCalendarEventInternal(calendarAccount, Event.Uid, recurrenceId, currentPrincipalFolderIds);
                // Graph accounts get a second try for an instance, meaning a nonzero recurrence
                // id: the recurrence id is read as DateTime ticks, joined to the Uid by
                // WithInstanceDate, and that component id is searched with recurrence id 0.
                if (calendarEvent == null && calendarAccount.CalendarAccountType == CalendarAccountType.Graph && recurrenceId != 0)
                {
                    string instanceComponentId = GraphCalendarHelper.WithInstanceDate(Event.Uid, new DateTime(recurrenceId));
                    calendarEvent = GetCalendarEventInternal(calendarAccount, instanceComponentId, 0, currentPrincipalFolderIds);
                }
            }
            return calendarEvent;
        }

        /// <summary>
        /// Picks a dataset in four falling steps: a dataset with a matching recurrence id in a
        /// current-principal folder, any dataset with a matching recurrence id, any dataset in a
        /// current-principal folder, and finally any dataset for the component id.
        /// </summary>
        private CalendarEvent GetCalendarEventInternal(ICalendarAccount calendarAccount, string componentId, long recurrenceIdUtc, HashSet<ulong> currentPrincipalFolderIds)
        {
            IEnumerable<EventDataset> datasets = calendarAccount.Events.GetEventDatasets(componentId);
            // An item matches when its RecurrenceId equals either the requested id or the
            // invitation's own RecurrenceId; both sequences are lazy and are enumerated again by
            // each FirstOrDefault below.
            IEnumerable<EventDataset> matchingDatasets = datasets.Where(x => x
                .Any(y => y.RecurrenceId == recurrenceIdUtc || y.RecurrenceId == Event.RecurrenceId));

            EventDataset dataset = matchingDatasets.FirstOrDefault(x => currentPrincipalFolderIds.Contains(x.FolderId))
                ?? matchingDatasets.FirstOrDefault()
                ?? datasets.FirstOrDefault(x => currentPrincipalFolderIds.Contains(x.FolderId))
                ?? datasets.FirstOrDefault();

            // Inside the chosen dataset the matching item is preferred, else its first item, so a
            // dataset picked without any match still yields an event.
            CalendarEvent calendarEvent = dataset != null
                ? dataset.FirstOrDefault(x => x.RecurrenceId == recurrenceIdUtc || x.RecurrenceId == Event.RecurrenceId)
                : null;
            if (calendarEvent == null)
            {
                calendarEvent = dataset != null ? dataset.FirstOrDefault() : null;
            }
            return calendarEvent;
        }

        /// <summary>
        /// Mirrors GetCalendarEvent over the loaded Items; the Graph retry only happens when the
        /// calendar account is known and the recurrence id is nonzero.
        /// </summary>
        private Occurrence GetOccurrence()
        {
            HashSet<ulong> currentPrincipalFolderIds = null;
            ICalendarAccount calendarAccount = application.GetAccount<ICalendarAccount>(account);
            if (calendarAccount != null)
            {
                currentPrincipalFolderIds = calendarAccount.Folders.GetFolders()
                    .Where(f => f.IsCurrentPrincipal)
                    .Select(f => f.Id)
                    .ToHashSet();
            }
            if (Event == null)
            {
                return null;
            }
            long recurrenceId = Event.GetRecurrenceId();
            Occurrence occurrence = GetOccurrenceInternal(Event.Uid, recurrenceId, currentPrincipalFolderIds);
            if (occurrence == null && calendarAccount != null && calendarAccount.CalendarAccountType == CalendarAccountType.Graph && recurrenceId != 0)
            {
                string instanceComponentId = GraphCalendarHelper.WithInstanceDate(Event.Uid, new DateTime(recurrenceId));
                occurrence = GetOccurrenceInternal(instanceComponentId, 0, currentPrincipalFolderIds);
            }
            return occurrence;
        }

        /// <summary>
        /// Tries four searches in order: same account, component id and recurrence id in a
        /// current-principal folder; the same match in any folder; any occurrence of the component
        /// in a current-principal folder; then any occurrence of the component.
        /// </summary>
        private Occurrence GetOccurrenceInternal(string componentId, long recurrenceId, HashSet<ulong> currentPrincipalFolderIds)
        {
            IEnumerable<Occurrence> matchingOccurrences = Items.Where(x =>
                x.Id.Account == account &&
                x.ComponentId == componentId &&
                (x.Id.RecurrenceId == recurrenceId || x.Id.RecurrenceId == Event.RecurrenceId));

            Occurrence occurrence = matchingOccurrences.FirstOrDefault(x => currentPrincipalFolderIds.Contains(x.FolderId));
            if (occurrence == null)
            {
                occurrence = matchingOccurrences.FirstOrDefault();
                if (occurrence == null)
                {
                    IEnumerable<Occurrence> componentOccurrences = Items.Where(x =>
                        x.Id.Account == account && x.ComponentId == componentId);
                    occurrence = componentOccurrences.FirstOrDefault(x => currentPrincipalFolderIds.Contains(x.FolderId));
                    if (occurrence == null)
                    {
                        occurrence = componentOccurrences.FirstOrDefault();
                    }
                }
            }
            return occurrence;
        }

        protected override void OnLoadedFromView(IReadOnlyList<CalendarEventDatasetAction> triggerActions)
        {
            base.OnLoadedFromView(triggerActions);
            // Reselects only when a triggering action names the selected occurrence's account and
            // component, so reloads for other events leave the selection alone; the Count check
            // short-circuits before Any.
            if (SelectedOccurrence != null &&
                triggerActions.Count > 0 &&
                triggerActions.Any(a => a.Account == SelectedOccurrence.Id.Account && a.ComponentIdentifier == SelectedOccurrence.ComponentId))
            {
                SelectItemAndScrollToView();
            }
        }

        /// <summary>
        /// DateOnly.FromDateTime drops the time of both interval ends, so whole days from start to
        /// end are requested.
        /// </summary>
        protected override Task LoadFromView()
        {
            DateOnly start = DateOnly.FromDateTime(ViewDefinition.Interval.Start);
            DateOnly end = DateOnly.FromDateTime(ViewDefinition.Interval.End);
            return LoadIfNeeded(start, end);
        }
    }
}
