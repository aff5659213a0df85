using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Calendar.Wpf;
using OfficeSuite.Calendar.Wpf.Services.Appointments;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Settings;
using OfficeSuite.Tests.Organizer.Storage;
using QuareFen.Wpf.InteractionRequest;
using Xunit;
using Events = OfficeSuite.Tests.Calendar.CalendarDatasetEventListenerTests;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Tests.Calendar
{
    /// <summary>
    /// 004's event editor as the creator window runs it: the editor's save writes the new event through its state
    /// service and the creator's saver to the calendar account's events (the event data service of a local calendar
    /// account's scope, registered as the shell registers it, over the calendar store), after the check of its times.
    /// </summary>
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class AppointmentViewModelTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();
        private readonly Account account = new Account(9, "0d7e3c11-0000-4000-8000-000000000009");
        private readonly Folder home = new Folder { Name = "Home" };
        private readonly ICalendarAccountDbContext store;
        private readonly ICalendarApplication application;
        private readonly ICalendarAccount calendarAccount;
        private readonly IEventDataService events;
        private readonly IOccurrencesDataService occurrences;
        private readonly ILocalizationService localization =
            new Events.Events<ILocalizationService>(call =>
                call.MethodName == "get_CultureInfo" ? CultureInfo.InvariantCulture : call.MethodName == "Localize" ? call.Args[0] : null).Object;
        private readonly CalendarEvent newEvent = new CalendarEvent();

        public AppointmentViewModelTests()
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new CalendarAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest()
                .Concat(new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest()),
                r => Assert.True(r.IsSuccessful));
            var settings = new AccountSettingsService(fixture.Logger, new AccountSettingsDbContext(
                new DataSource(fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore, "main"), nameof(DbContextType.AccountSettingsStore)),
                DataConnectionOptions.Blocking, fixture.Logger));
            settings.SetValue(CalendarAccountSettingsDefinitions.CalendarAccountType, CalendarAccountType.Local);

            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(fixture.Logger);
            scope.Services.AddSingleton<IStorageFileProvider>(fixture.FileProvider);
            scope.Services.AddSingleton<Account>(account);
            scope.Services.AddSingleton<IAccountEmailAddressService>(new Events.Events<IAccountEmailAddressService>(call => "anna@example.org").Object);
            // The mail core's application services register them in the program; the event data service's iCalendar adapters take them.
            scope.Services.AddTransient<IHtmlToTextConverter, HtmlToTextConverter>().AddTransient<IPlainTextToHtmlConverter, PlainTextToHtmlConverter>();
            scope.AddCalendarCoreApplicationServices();
            OfficeSuite.DependencyInjection.IServiceProvider calendarScope = null;
            scope.CreateChildScope<IOrganizerAccount>(organizerScope =>
            {
                organizerScope.Services.AddSingleton<IAccountSettingsService>(settings);
                // The folder actions' dispatcher (the calendar's folder service takes it), on the main thread that 005 gives.
                organizerScope.Services.AddSingleton<OfficeSuite.Organizer.Common.Interfaces.IDispatcher>(new OfficeSuite.Tests.Mail.MailAccountRegistrationTests.MainThreadDispatcher(mainThread));
                organizerScope.AddOrganizerCoreOrganizerAccountServices(isExchange: false);
                organizerScope.AddCalendarCoreOrganizerAccountServices(CalendarAccountType.Local).AddCalendarStorageOrganizerAccountServices();
                calendarScope = organizerScope.CreateChildScope<ICalendarAccount>(s => s.AddCoreCalendarAccountServices(new CalendarAccountScopeRegistrationContext(CalendarAccountType.Local)));
            }).GetService<ICalendarAccountDbContext>();
            store = calendarScope.GetService<ICalendarAccountDbContext>();
            store.Folders.Insert(new[] { home });
            events = calendarScope.GetService<IEventDataService>();
            occurrences = calendarScope.GetService<IOccurrencesDataService>();
            var folders = new Lazy<OfficeSuite.Calendar.Core.ServiceInterfaces.IFolderDataService>(calendarScope.GetService<OfficeSuite.Calendar.Core.ServiceInterfaces.IFolderDataService>);
            var commands = new Events.Events<OfficeSuite.Calendar.Core.ServiceInterfaces.ICalendarCommandsService>(call => System.Threading.Tasks.Task.CompletedTask).Object;
            var calendar = new Events.Events<ICalendarAccount>(call =>
                call.MethodName == "get_Events" ? events : call.MethodName == "get_Account" ? account
                : call.MethodName == "get_Folders" ? folders.Value : call.MethodName == "get_Commands" ? commands
                : call.MethodName == "get_CanManipulateFolders" ? true : null);
            calendarAccount = calendar.Object;
            application = new Events.Events<ICalendarApplication>(call => call.MethodName == "GetAccount" ? calendar.Object : null).Object;
        }

        public void Dispose()
        {
            store.Dispose();
            fixture.Dispose();
            mainThread.Dispose();
        }

        private AppointmentViewModel Editor(DateTime startUtc, DateTime endUtc)
        {
            var stateService = new AppointmentViewModelStateService(new RecurrenceHelper(localization), newEvent, new AppointmentDataCreatorService(application));
            var general = new AppointmentGeneralViewModel(application, new SpellCheckViewModel(null), localization, fixture.Logger, null);
            var editor = new AppointmentViewModel(stateService, general, fixture.Logger) { IsNew = true };
            general.CurrentCalendar = new CalendarIdentifier(account.Id, home.Id);
            general.Title = "Dentist";
            // Mono lists no zone under the machine's zone id, where the time view takes its default zones from.
            foreach (var zone in new[] { "startTimeZone", "endTimeZone" })
            {
                typeof(AppointmentTimeViewModel).GetField(zone, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(general.TimeViewModel, TimeZoneInfo.Utc);
            }

            general.TimeViewModel.SetStartDateTime(startUtc, TimeZoneInfo.Utc);
            general.TimeViewModel.SetEndDateTime(endUtc, TimeZoneInfo.Utc);
            return editor;
        }

        [Fact]
        public void Saving_a_new_event_lands_it_in_the_calendar_store()
        {
            var start = new DateTime(2027, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var editor = Editor(start, start.AddHours(1));

            editor.SaveCommand.Execute(null);

            var stored = Assert.Single(store.Events.FindEventsByComponentIdAndFolder(newEvent.ComponentIdentifier, home.Id));
            Assert.Equal("Dentist", stored.Summary);
            Assert.Equal(start.Ticks, stored.StartDate);
            Assert.Equal(start.AddHours(1).Ticks, stored.EndDate);
            Assert.Equal(EventTransparency.Opaque, stored.Transparency);
            Assert.False(string.IsNullOrEmpty(stored.ComponentIdentifier));
            Assert.True(editor.ChangesAreSaved);
        }

        [Fact]
        public void An_event_that_ends_before_it_starts_is_reported_and_not_saved()
        {
            var start = new DateTime(2027, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var editor = Editor(start, start.AddHours(-1));
            var shown = new List<Notification>();
            editor.NotificationDialogInteraction.Raised += (sender, args) =>
            {
                shown.Add((Notification)args.Context);
                args.Callback(MessageBoxResult.OK);
            };

            editor.SaveCommand.Execute(null);

            Assert.Equal(OfficeStrings.OSM_Calendar_InvalidEndTimeMessage, Assert.Single(shown).Content);
            Assert.Empty(store.Events.AsEnumerable());
            Assert.False(editor.ChangesAreSaved);
        }

        /// <summary>
        /// The calendar's presentation registrations (004), with the Organizer's (005) and the calendar core's, as 099's
        /// DependencyConfig joins them; the test gives what the shell and the settings registrations give.
        /// </summary>
        private OfficeSuite.DependencyInjection.IServiceProvider Joined()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(fixture.Logger);
            scope.Services.AddSingleton<ICalendarApplication>(application);
            scope.Services.AddSingleton<IApplication>(application);
            scope.Services.AddSingleton<IApplicationSettingsRepository>(new ApplicationSettingsRepository(Path.Combine(fixture.Settings.DataDirectory, "mail-settings.dat"), null));
            scope.AddCalendarCoreApplicationServices();
            scope.Services.AddCalendarPresentationServices();
            scope.Services.AddOrganizerPresentationServices();
            scope.Services.AddSingleton<ILocalizationService>(localization);
            return scope.BuildContainer().ServiceProvider;
        }

        /// <summary>
        /// The event editor's store service, as the window factory gets it from the registrations: the save of one
        /// occurrence of a series stores it as the series' override at that occurrence.
        /// </summary>
        [Fact]
        public void An_edited_occurrence_is_stored_as_the_series_override()
        {
            var editor = Joined().GetService<IAppointmentDataEditorService>();
            var monday = new DateTime(2027, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var series = new CalendarEvent
            {
                Summary = "Stand-up", FolderId = home.Id,
                StartDate = monday.Ticks, StartDateTimeZoneId = "UTC", EndDate = monday.AddMinutes(30).Ticks, EndDateTimeZoneId = "UTC",
                RecurrenceType = EventRecurrenceType.Recurring, Frequency = RecurrenceFrequency.Daily, RecurrenceInterval = 1, RecurrenceCount = 5,
            };
            Assert.True(new AppointmentDataCreatorService(application).Create(account, series));
            long third = monday.AddDays(2).Ticks;

            var moved = events.GetEventDataset(series.ComponentIdentifier, home.Id).CreateOccurrence(third, true);
            moved.Summary = "Stand-up, later";
            moved.StartDate = monday.AddDays(2).AddHours(1).Ticks;
            moved.EndDate = monday.AddDays(2).AddHours(2).Ticks;
            editor.Edit(account, moved, SendEmailOptions.DontSend, false);

            var stored = events.GetEventDataset(series.ComponentIdentifier, home.Id);
            var child = Assert.Single(stored.Children);
            Assert.Equal(third, child.RecurrenceId);
            Assert.Equal("Stand-up, later", child.Summary);
            Assert.Equal("Stand-up", stored.Root.Summary);
        }

        /// <summary>
        /// An event dragged to another time in the schedule: the schedule's edited event hands the moved occurrence to
        /// the registered editor service's QuickEdit, which writes the new times into the calendar store.
        /// </summary>
        [Fact]
        public void A_moved_event_s_new_time_reaches_the_store_through_QuickEdit()
        {
            var start = new DateTime(2027, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var dentist = new CalendarEvent
            {
                Summary = "Dentist", FolderId = home.Id,
                StartDate = start.Ticks, StartDateTimeZoneId = "UTC", EndDate = start.AddHours(1).Ticks, EndDateTimeZoneId = "UTC",
            };
            Assert.True(new AppointmentDataCreatorService(application).Create(account, dentist));
            var movedStart = new DateTime(2027, 3, 2, 14, 0, 0, DateTimeKind.Local);
            var moved = new Occurrence
            {
                Id = new OccurrenceId(account, dentist.Id, 0), TimeSpan = new DateTimeSpan(movedStart, movedStart.AddHours(1)), Name = "Dentist",
                AllDayEvent = false, OccurrenceType = OccurrenceType.Single, Location = "", OrganizerName = "", OrganizerAddress = "",
                IsReadOnly = false, FolderId = home.Id, Transparency = EventTransparency.Opaque, EventStatus = default, AttendeeStatus = null,
                Color = "", IsMeeting = false, ComponentId = dentist.ComponentIdentifier,
            };

            Assert.True(Joined().GetService<IAppointmentDataEditorService>().QuickEdit(moved));

            var stored = Assert.Single(store.Events.FindEventsByComponentIdAndFolder(dentist.ComponentIdentifier, home.Id));
            Assert.Equal(movedStart.ToUniversalTime().Ticks, stored.StartDate);
            Assert.Equal(movedStart.AddHours(1).ToUniversalTime().Ticks, stored.EndDate);
        }

        /// <summary>
        /// A calendar deleted from the calendar tree: its node's DeleteCommand (the menu's Delete, and the Delete key, which runs
        /// the same command), once the tree has confirmed, deletes the calendar through the folder view model that the calendar's
        /// registered factory makes, and the calendar leaves the account's store. (The node itself, 005's AccountItemNode, has
        /// WPF types in its members, and Mono cannot lay its class out: the test starts at the view model that the node calls.)
        /// </summary>
        [Fact]
        public void A_calendar_deleted_through_its_tree_view_model_leaves_the_account()
        {
            home.UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges.All;
            var factory = Joined().GetService<Func<ICalendarAccount, Folder, bool, OfficeSuite.Calendar.Wpf.Controls.TreeView.CalendarFolderViewModel>>();
            // The tree's view models live on the main thread, where the folder service hands its actions back.
            var folder = mainThread.Factory.StartNew(() => factory(calendarAccount, home, true)).Result;
            Assert.True(folder.IsDeletable);

            mainThread.Factory.StartNew(folder.Delete).Wait();

            Assert.Null(store.Folders.Find(home.Id));
        }

        /// <summary>
        /// A calendar shown and hidden by its check box in the calendar tree: its node hands the check to the folder view model
        /// that the calendar's registered factory makes (the test starts there: the node's class does not load under Mono, as
        /// above), which stores it; the schedule's query (the account's occurrences, as 004's OccurrenceLoader asks them) takes
        /// only the checked calendars' events.
        /// </summary>
        [Fact]
        public void A_calendar_unchecked_through_its_tree_view_model_leaves_the_schedule_s_query()
        {
            var start = new DateTime(2027, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            Assert.True(new AppointmentDataCreatorService(application).Create(account, new CalendarEvent
            {
                Summary = "Dentist", FolderId = home.Id,
                StartDate = start.Ticks, StartDateTimeZoneId = "UTC", EndDate = start.AddHours(1).Ticks, EndDateTimeZoneId = "UTC",
            }));
            var factory = Joined().GetService<Func<ICalendarAccount, Folder, bool, OfficeSuite.Calendar.Wpf.Controls.TreeView.CalendarFolderViewModel>>();
            var folder = mainThread.Factory.StartNew(() => factory(calendarAccount, home, true)).Result;
            IReadOnlyList<OccurrenceInfo> Schedule() => occurrences.GetOccurrenceInfos(start.AddDays(-1).Ticks, start.AddDays(1).Ticks, false);

            mainThread.Factory.StartNew(() => folder.IsChecked = true).Wait();
            Assert.Equal("Dentist", Assert.Single(Schedule()).Summary);

            mainThread.Factory.StartNew(() => folder.IsChecked = false).Wait();
            Assert.Empty(Schedule());
        }

        /// <summary>
        /// The delete path's end as the registrations hand it to the event remover: the registered remover service takes
        /// the event out of the calendar store.
        /// </summary>
        [Fact]
        public void An_event_removed_through_the_registered_remover_service_leaves_the_calendar_store()
        {
            var start = new DateTime(2027, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var dentist = new CalendarEvent
            {
                Summary = "Dentist", FolderId = home.Id,
                StartDate = start.Ticks, StartDateTimeZoneId = "UTC", EndDate = start.AddHours(1).Ticks, EndDateTimeZoneId = "UTC",
            };
            Assert.True(new AppointmentDataCreatorService(application).Create(account, dentist));

            Joined().GetService<IAppointmentDataRemoverService>().Remove(account, events.GetEventDataset(dentist.ComponentIdentifier, home.Id), new DeleteAppointmentOptions());

            Assert.Empty(store.Events.FindEventsByComponentIdAndFolder(dentist.ComponentIdentifier, home.Id));
        }
    }
}
