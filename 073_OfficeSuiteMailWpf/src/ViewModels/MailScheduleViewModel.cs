/*
 * Links a calendar invitation, meaning the first event of a given calendar, to its matching
 * appointment in the shared schedule data source for one account. The constructor makes that
 * account active, subscribes weakly to the source's add, edit and remove events, and selects the
 * matching occurrence. If no occurrence matches, it falls back to the recurring master. Later add
 * and edit events repeat the lookup, update SelectedAppointment and raise InvitationUpdated. A
 * remove event only clears the selection. Unload detaches the three handlers and drops
 * InvitationUpdated subscribers, undoing what the constructor set up.
 */
using System;
using System.Linq;
using System.Windows;
using OfficeSuite.Mail.Wpf.EventData;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.EventArguments;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using QuareFen.Configuration;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Framework;
using IAppointmentData = OfficeSuite.Organizer.Wpf.Data.IAppointmentData;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailScheduleViewModel : ScheduleViewModel
    {
        /// <summary>
        /// Account that every lookup is filtered by; the constructor also makes it the active
        /// account of the shared context.
        /// </summary>
        private readonly Account account;
        /// <summary>
        /// Read through Event on every access, so each lookup uses whatever the first event of its
        /// events list is at that time.
        /// </summary>
        private readonly ICalendar calendar;

        public MailScheduleViewModel(IApplication application,
            IScheduleViewDataSource scheduleViewDataSource,
            IScheduleViewAccountContext activeAccountContext,
            IAppointmentDataCreatorService appointmentCreatorService,
            IAppointmentDataEditorService appointmentEditorService,
            IAppointmentDataRemoverService appointmentRemoverService,
            ITimeChangedService timeChangedService,
            Account account, ICalendar calendar,
            ILocalizationService localizationService,
            ILogger logger,
            IAppointmentSelectionScheduleViewViewModelFactory selectionViewModelFactory,
            QuareFen.Configuration.IJsonSettings<IOrganizerSettings> jsonSettings)
            : base(application, scheduleViewDataSource, activeAccountContext, appointmentCreatorService,
            appointmentEditorService, appointmentRemoverService, timeChangedService, localizationService, logger,
            selectionViewModelFactory, jsonSettings)
        {
            this.account = account;
            this.calendar = calendar;

            // Overwrites the active account of the context the base view model also received, so
            // the shared context points at this view model's account before any lookup runs.
            activeAccountContext.ActiveAccount = account;
            // Weak subscriptions keep the data source from holding this view model alive through
            // these handlers; Unload still removes them explicitly.
            WeakEventManager<IScheduleViewDataSource, AppointmentsAddedEventArgs>.AddHandler(DataSource, "AppointmentsAdded", OnAppointmentAdded);
            WeakEventManager<IScheduleViewDataSource, AppointmentsModifiedEventArgs>.AddHandler(DataSource, "AppointmentsEdited", OnAppointmentEdited);
            WeakEventManager<IScheduleViewDataSource, AppointmentsRemovedEventArgs>.AddHandler(DataSource, "AppointmentsRemoved", OnAppointmentRemoved);

            SelectedAppointment = GetCurrentAppointment();
            // With no matching appointment, the view opens on the invitation's own local start,
            // which then must have a value; an invitation without an event keeps the current date.
            CurrentDate = SelectedAppointment?.Start ?? Event?.DtStartLocal.Value ?? CurrentDate;

            // If nothing matched and the invitation names one occurrence (non-zero recurrence id),
            // the series master under id 0 is selected instead; CurrentDate keeps the value set
            // above.
            if (SelectedAppointment == null)
            {
                var masterAppointment = GetCurrentMasterAppointment();
                if (masterAppointment != null && Event.GetRecurrenceId() != 0)
                {
                    SelectedAppointment = masterAppointment;
                }
            }

            InvitationUpdated?.Invoke(this, new SelectionChangedEventArgs
            {
                SelectedOccurrence = SelectedAppointment
            });
        }

        /// <summary>
        /// Looks up the invitation's appointment by uid in up to three steps, each replacing the
        /// result only when it finds something: first by GetRecurrenceId(); then, if nothing was
        /// found and that value differs from the raw RecurrenceId property, by RecurrenceId; and
        /// last, if the hit is a recurring item, by the ticks of the event's UTC start.
        /// </summary>
        private Telerik.Windows.Controls.ScheduleView.IOccurrence GetCurrentAppointment()
        {
            if (Event == null)
            {
                return null;
            }

            var recurrenceId = Event.GetRecurrenceId();
            var appointmentData = DataSource.GetByComponentId(account, Event.Uid, recurrenceId);

            // try find appointment data with recurrence id similar to Event.RecurrenceId
            if (appointmentData == null && appointmentData == null && recurrenceId != Event.RecurrenceId)
            {
                appointmentData = DataSource.GetByComponentId(account, Event.Uid, Event.RecurrenceId);
                if (appointmentData != null)
                {
                    recurrenceId = Event.RecurrenceId;
                }
            }

            // it seems that we are dealing with a recurring event's master
            if (appointmentData != null && appointmentData.IsRecurrence)
            {
                // Uses the UTC start ticks as the recurrence key so that a concrete occurrence is
                // preferred over the recurring item; with no UTC start the key is 0, the same key
                // GetCurrentMasterAppointment uses.
                var recurringEventOccurrence =
                    DataSource.GetByComponentId(account, Event.Uid, Event.DtStartUtc?.Ticks ?? 0);
                if (recurringEventOccurrence != null)
                {
                    appointmentData = recurringEventOccurrence;
                }
            }

            // Null when nothing was found or when the stored data is not a Telerik IOccurrence.
            return appointmentData as Telerik.Windows.Controls.ScheduleView.IOccurrence;
        }

        /// <summary>
        /// Fetches the series master, stored under recurrence id 0 for the invitation's uid;
        /// returns null when the calendar has no event.
        /// </summary>
        private Telerik.Windows.Controls.ScheduleView.IOccurrence GetCurrentMasterAppointment()
        {
            if (Event == null)
            {
                return null;
            }

            return DataSource.GetByComponentId(account, Event.Uid, 0) as Telerik.Windows.Controls.ScheduleView.IOccurrence;
        }

        /// <summary>
        /// Searches a batch taken from a data-source event instead of querying the source. It keeps
        /// items of this account with the invitation's uid, flattens each into the items it
        /// enumerates, and returns the first whose RecurrenceId equals GetRecurrenceId(). It has no
        /// fallback to the raw RecurrenceId or to the start ticks.
        /// </summary>
        public Telerik.Windows.Controls.ScheduleView.IOccurrence GetCurrentAppointment(System.Collections.Generic.IEnumerable<IAppointmentData> appointments)
        {
            if (Event == null)
            {
                return null;
            }

            return appointments
                .Where(a => a.Account == account && a.ComponentIdentifier == Event.Uid)
                .SelectMany(a => a)
                .FirstOrDefault(a => a.RecurrenceId == Event.GetRecurrenceId()) as Telerik.Windows.Controls.ScheduleView.IOccurrence;
        }

        /// <summary>
        /// Only the first event of the calendar is used; it is null for an empty calendar, and the
        /// lookups that read Event then find nothing.
        /// </summary>
        public ICalendarEvent Event => calendar.Events.FirstOrDefault();

        /// <summary>
        /// Carries the newly selected occurrence after the constructor, an add or an edit picks
        /// one; a removal does not raise it.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> InvitationUpdated;

        /// <summary>
        /// Matches only within the added batch, so additions for other events leave the selection
        /// unchanged.
        /// </summary>
        public void OnAppointmentAdded(object sender, AppointmentsAddedEventArgs args)
        {
            var occurrence = GetCurrentAppointment(args.Appointments);
            if (occurrence != null)
            {
                SelectedAppointment = occurrence;

                InvitationUpdated?.Invoke(this, new SelectionChangedEventArgs
                {
                    SelectedOccurrence = SelectedAppointment
                });
            }
        }

        public void OnAppointmentEdited(object sender, AppointmentsModifiedEventArgs args)
        {
            // Re-queries the whole data source rather than the edited batch, so any edit, even to
            // an unrelated appointment, refreshes the selection and moves CurrentDate to the
            // occurrence's start.
            var occurrence = GetCurrentAppointment();
            if (occurrence != null)
            {
                SelectedAppointment = occurrence;
                CurrentDate = occurrence?.Start ?? Event.DtStartLocal.Value;

                InvitationUpdated?.Invoke(this, new SelectionChangedEventArgs
                {
                    SelectedOccurrence = occurrence
                });
            }
        }

        public void Unload()
        {
            // Drops every subscriber so this view model keeps no references to them after
            // unloading.
            InvitationUpdated = null;

            WeakEventManager<IScheduleViewDataSource, AppointmentsAddedEventArgs>.RemoveHandler(DataSource, "AppointmentsAdded", OnAppointmentAdded);
            WeakEventManager<IScheduleViewDataSource, AppointmentsModifiedEventArgs>.RemoveHandler(DataSource, "AppointmentsEdited", OnAppointmentEdited);
            WeakEventManager<IScheduleViewDataSource, AppointmentsRemovedEventArgs>.RemoveHandler(DataSource, "AppointmentsRemoved", OnAppointmentRemoved);
        }

        public void OnAppointmentRemoved(object sender, AppointmentsRemovedEventArgs args)
        {
            // Clears the selection only when the removed batch holds the invitation's occurrence;
            // InvitationUpdated is not raised, so listeners are not told of the change.
            if (GetCurrentAppointment(args.Appointments) != null)
            {
                SelectedAppointment = null;
            }
        }
    }
}
