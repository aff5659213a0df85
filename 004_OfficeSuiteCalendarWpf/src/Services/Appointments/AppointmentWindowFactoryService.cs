/*
 * Builds the windows for calendar appointments: an editor or read-only viewer for an existing
 * event, a creator window for a new event, and a window for proposing a new time. The editor and
 * propose methods resolve the calendar account, folder and event dataset through the application
 * and ask the dialog service which appointment in the dataset to open. The view model is then
 * built through a factory and attached to the window. Both public creator overloads only pick the
 * account and folder, then hand off to the private CreateCreatorWindow, which builds the new event
 * and its attendees. Whenever a needed piece is missing, null is returned instead of a window.
 */
namespace OfficeSuite.Calendar.Wpf.Services.Appointments;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Domain;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Calendar.Wpf.Windows.Appointments;
using OfficeSuite.Calendar.Wpf.WindowServices;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using ILogger = OfficeSuite.Framework.ILogger;
using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;
using MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage;
using RecipientType = OfficeSuite.Organizer.Wpf.Enums.RecipientType;

/// <summary>
/// Service for creating appointment window.
/// </summary>
class AppointmentWindowFactoryService : IAppointmentWindowFactoryService
{
    /// <summary>
    /// Resolved through Value only when a window is first built.
    /// </summary>
    private readonly Lazy<IAppointmentEditorWindowFactory> appointmentEditorWindowFactory;
    private readonly ICalendarApplication application;
    private readonly ICalendarAppointmentDialogService calendarAppointmentDialogService;
    private readonly ILogger logger;
    private readonly IAppointmentViewModelFactory appointmentViewModelFactory;
    private readonly IAppointmentDataCreatorService appointmentDataCreator;
    private readonly IAppointmentDataEditorService appointmentDataEditor;
    private readonly IAppointmentProposeNewTimeViewModelFactory appointmentProposeNewTimeViewModelFactory;

    public AppointmentWindowFactoryService(
        ICalendarApplication application,
        Lazy<IAppointmentEditorWindowFactory> appointmentEditorWindowFactory,
        ICalendarAppointmentDialogService calendarAppointmentDialogService,
        ILogger logger,
        IAppointmentViewModelFactory appointmentViewModelFactory,
        IAppointmentDataCreatorService appointmentDataCreator,
        IAppointmentDataEditorService appointmentDataEditor,
        IAppointmentProposeNewTimeViewModelFactory appointmentProposeNewTimeViewModelFactory)
    {
        this.appointmentEditorWindowFactory = appointmentEditorWindowFactory;
        this.application = application;
        this.calendarAppointmentDialogService = calendarAppointmentDialogService;
        this.logger = logger;
        this.appointmentViewModelFactory = appointmentViewModelFactory;
        this.appointmentDataCreator = appointmentDataCreator;
        this.appointmentDataEditor = appointmentDataEditor;
        this.appointmentProposeNewTimeViewModelFactory = appointmentProposeNewTimeViewModelFactory;
    }

    /// <inheritdoc/>
    public AppointmentWindowBase CreateEditorWindow(
        Account account,
        string componentIdentifier,
        ulong folderId,
        long recurrenceId,
        RecurrencePreference editPreference,
        Window parentWindow)
    {
        // Stays null if the account is not a calendar account, the folder is missing, the dataset
        // is null or empty, or no appointment is chosen.
        AppointmentWindowBase window = null;

        var calendarAccount = this.application.GetAccount<ICalendarAccount>(account);
        if (calendarAccount is not null)
        {
            var folder = calendarAccount.Folders.GetFolder(folderId);

            if (folder is not null)
            {
                var dataset = calendarAccount.Events.GetEventDataset(componentIdentifier, folderId);

                // Only a null or empty dataset is logged; a missing account or folder returns null
                // without a log entry.
                if(dataset is not null && dataset.Any())
                {
                    // The choice depends on recurrenceId and editPreference, with parentWindow
                    // passed for any dialog it shows; a null result leaves the window null.
                    var appointment = this.calendarAppointmentDialogService.GetAppointmentOfChoice(
                        dataset,
                        recurrenceId,
                        editPreference,
                        RecurrenceChoiceDialogMode.Opening,
                        parentWindow,
                        calendarAccount?.Settings.RecurrenceChildrenHasSameRemoteIdAsRoot ?? true);

                    if (appointment is not null)
                    {
                        var email = this.application.GetMailAddress(account);

                        bool isEditor = this.application.GetAllEmailAddresses().Contains(email) &&
                                        (appointment.GetOrganizerEmail() is null ||
                                         string.Equals(appointment.GetOrganizerEmail(), email, StringComparison.OrdinalIgnoreCase) ||
                                         (!folder.IsCurrentPrincipal && folder.CanEditEvents()));

                        // The view model is built before the window is created, with the editor
                        // service and no extra recipients.
                        var appointmentViewModel = this.appointmentViewModelFactory.Create(
                            this.appointmentDataEditor,
                            calendarAccount.Account,
                            dataset,
                            appointment,
                            email,
                            appointment.FolderId,
                            Enumerable.Empty<AccountRecipient>());

                        if (isEditor)
                        {
                            window = this.appointmentEditorWindowFactory.Value.CreateAppointmentEditorWindow();
                        }
                        else
                        {
                            window = this.appointmentEditorWindowFactory.Value.CreateAppointmentViewerWindow();
                            appointmentViewModel.GeneralViewModel.SetInitialChangableProperties();
                        }

                        window.ViewModel = appointmentViewModel;
                        // Recurrence can be changed only when the chosen appointment's
                        // RecurrenceId is 0.
                        window.ViewModel.IsRecurrencyAllowed = appointment.RecurrenceId == 0;
                    }
                }
                else
                {
                    this.logger.LogWarn(
                        $"Event with component ID {componentIdentifier} and folder {folderId} cannot be in the database.");
                }
            }
        }

        return window;
    }
    /// <inheritdoc/>
    public AppointmentCreatorWindow CreateCreatorWindow(
        Window parentWindow,
        DateTime startDate,
        DateTime endDate,
        bool isMeeting,
        bool isOnlineMeeting,
        IEnumerable<AccountRecipient> recipients,
        bool isAllDay)
    {
        AppointmentCreatorWindow window = null;

        // Uses the application's default account and that account's default folder; if either is
        // missing, no window is built.
        var calendarAccount = application.GetAccount<ICalendarAccount>(application.DefaultAccount);
        var folder = calendarAccount?.Folders.GetDefaultFolder();

        if (calendarAccount is not null && folder is not null)
        {
            window = CreateCreatorWindow(
                parentWindow,
                startDate,
                endDate,
                calendarAccount,
                folder,
                isMeeting,
                isOnlineMeeting,
                recipients,
                isAllDay);
        }

        return window;
    }
    /// <inheritdoc/>
    public AppointmentCreatorWindow CreateCreatorWindow(
        Window parentWindow,
        DateTime startDate,
        DateTime endDate,
        Account account,
        ulong? folderId,
        bool isMeeting,
        bool isOnlineMeeting,
        IEnumerable<AccountRecipient> recipients,
        bool isAllDay)
    {
        AppointmentCreatorWindow window = null;
        var calendarAccount = application.GetAccount<ICalendarAccount>(account);
        if (calendarAccount is not null)
        {
            // A null folderId selects the account's default folder; a given id that matches no
            // folder yields null.
            var folder = folderId.HasValue ?
                calendarAccount.Folders.GetFolder(folderId.Value) : calendarAccount.Folders.GetDefaultFolder();

            if (folder is not null)
            {
                window = CreateCreatorWindow(
                    parentWindow,
                    startDate,
                    endDate,
                    calendarAccount,
                    folder,
                    isMeeting,
                    isOnlineMeeting,
                    recipients,
                    isAllDay);
            }
        }

        return window;
    }

    /// <inheritdoc/>
    public ProposeNewTimeWindow CreateProposeWindow(Account account, EventDataset dataset, long recurrenceId, RecurrencePreference editPreference, Window parentWindow)
    {
        ProposeNewTimeWindow window = null;
        // A null or empty dataset yields null without asking for an appointment.
        if (dataset is not null && dataset.Any())
        {
            var calendarAccount = this.application.GetAccount<ICalendarAccount>(account);
            // The appointment is chosen before the account and folder are checked; with no
            // calendar account, the last argument falls back to true.
            var appointment = this.calendarAppointmentDialogService.GetAppointmentOfChoice(
                dataset,
                recurrenceId,
                editPreference,
                RecurrenceChoiceDialogMode.Opening,
                parentWindow,
                calendarAccount?.Settings.RecurrenceChildrenHasSameRemoteIdAsRoot ?? true);

            // A window is built only when an appointment was chosen, the account is a calendar
            // account and the dataset's folder exists in it.
            if (appointment is not null && calendarAccount is not null && calendarAccount.Folders.GetFolder(dataset.FolderId) is not null)
            {
                var viewModel = appointmentProposeNewTimeViewModelFactory.Create(
                    account,
                    appointment);

                // These identify the event by account, component and folder, and are set on the
                // view model after the factory creates it.
                viewModel.Account = account;
                viewModel.ComponentIdentifier = dataset.ComponentIdentifier;
                viewModel.FolderId = dataset.FolderId;
                viewModel.TimeViewModel.SetInitialChangableProperties();

                // Unlike the editor windows, this window comes from its constructor and gets its
                // view model through DataContext.
                window = new ProposeNewTimeWindow
                {
                    DataContext = viewModel
                };
            }
        }

        return window;
    }

    /// <summary>
    /// Shared by both public creator overloads once the account and folder are known.
    /// </summary>
    private AppointmentCreatorWindow CreateCreatorWindow(
        Window parentWindow,
        DateTime startDate,
        DateTime endDate,
        ICalendarAccount calendarAccount,
        Folder folder,
        bool isMeeting,
        bool isOnlineMeeting,
        IEnumerable<AccountRecipient> recipients,
        bool isAllDay)
    {
        AppointmentCreatorWindow window = null;

        // A folder that cannot take new events gets an informational message box instead, and null
        // is returned.
        if (folder.CanCreateEvents())
        {
            var newEvent = new Storage.Entities.CalendarEvent();
            // Timed events store their start and end converted from local time to UTC, as ticks,
            // tagged with the local time zone id; all-day events store the given dates' ticks
            // unchanged and no zone.
            if (!isAllDay)
            {
                newEvent.StartDate = startDate.FromLocalToUtcTimeZone().Ticks;
                newEvent.StartDateTimeZoneId = TimeZoneInfo.Local.Id;

                newEvent.EndDate = endDate.FromLocalToUtcTimeZone().Ticks;
                newEvent.EndDateTimeZoneId = TimeZoneInfo.Local.Id;
            }
            else
            {       
                newEvent.StartDate = startDate.Ticks;
                newEvent.StartDateTimeZoneId = null;

                newEvent.EndDate = endDate.Ticks;
                newEvent.EndDateTimeZoneId = null;
            }

            // E-mail recipients and the members of group recipients (those with an address, as the
            // group expander gives them) become attendees, and each one is added as optional and
            // asked to reply. When recipients is null, no attendees are added.
            IEnumerable<EmailAddress> recpientsAsAttendees = recipients?.Where(e => e.RecipientType == RecipientType.Email).Select(e => new EmailAddress { Name = e.DisplayName, Address = e.Email })
                .Concat(recipients.Where(e => e.RecipientType == RecipientType.Group).SelectMany(g => application.GetGroupEmailAddresses(g.Account, g.Id))
                    .Where(m => !string.IsNullOrEmpty(m.Address)).Select(m => new EmailAddress { Name = m.Name, Address = m.Address }));

            // The attendee sequence is null only when recipients is null; it is evaluated lazily,
            // so group addresses are fetched from the application during this loop.
            if (recpientsAsAttendees is not null)
            {
                foreach (var a in recpientsAsAttendees)
                {
                    // Besides the role and reply request, each attendee starts with a needs-action
                    // participation status, client scheduling, and an address passed through
                    // FilterEmail.
                    var attendee = new CalendarAttendee()
                    {
                        Address = a.Address.FilterEmail(),
                        DisplayName = a.Name,
                        RoleEnum = CalendarAttendeeRole.OptionalAttendee,
                        Rsvp = true,
                        SchedulerTypeEnum = AgentSchedulerType.Client,
                        ParticipationStatusEnum = AppointmentInviteeStateType.NeedsAction.ToParticipationStatus()
                    };
                    newEvent.Attendees.Add(attendee);
                }
            }

            // Resource recipients go to the view model rather than to newEvent.Attendees. A null
            // list becomes empty. The build's recipient kinds have no resource: none is handed on as one.
            var recipientsAsResources = recipients?.Where(r => r.RecipientType == RecipientType.None) ?? Enumerable.Empty<AccountRecipient>();
            // The window is created only for a writable folder, after the event is complete.
            window = appointmentEditorWindowFactory.Value.CreateAppointmentCreatorWindow();

            var email = application.GetMailAddress(calendarAccount.Account);
            // The new event is wrapped in a single-event dataset so the same view model factory
            // used for editing can build it, here with the creator service and isCreator set.
            var dataset = new EventDataset(new List<Storage.Entities.CalendarEvent> { newEvent });
            window.ViewModel = appointmentViewModelFactory.Create(
                appointmentDataCreator,
                calendarAccount.Account,
                dataset,
                newEvent,
                email,
                folder.Id,
                recipientsAsResources,
                isCreator: true);
            // The online-meeting flag is only ever set here, so false leaves the view model's own
            // value.
            if (isOnlineMeeting)
            {
                window.ViewModel.InitializeOnlineMeeting = true;
            }

            // The command runs only while IsMeeting is false, so a view model that already starts
            // as a meeting is left as it is.
            if(isMeeting && !window.ViewModel.IsMeeting)
            {
                window.ViewModel.ToggleIsMeetingCommand.Execute(null!);
            }
        }
        else
        {
            // The dialog is modal and owned by parentWindow; once it closes, null is returned.
            var messageBoxDialog = new QuareFen.Wpf.Dialogs.MessageBoxDialog2 {
                Title = OfficeStrings.OSM_Calendar_ReadonlyCalendarTitle,
                Text = OfficeStrings.OSM_Calendar_CannotCreateAppointmentInReadOnlyCalendarMessage,
                MessageBoxButton = MessageBoxButton.OK,
                MessageBoxImage = MessageBoxImage.Information,
                Owner = parentWindow
            };
            messageBoxDialog.ShowDialog();
        }

        return window;
    }
}
