using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Calendar.Wpf.Services.Appointments;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using QuareFen.Wpf.InteractionRequest;
using Xunit;
using Events = OfficeSuite.Tests.Calendar.CalendarDatasetEventListenerTests;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Tests.Calendar
{
    /// <summary>
    /// 004's event editor as the creator window runs it: the editor's save writes the new event through its state
    /// service and the creator's saver to the calendar account's events, after the check of its times.
    /// </summary>
    public class AppointmentViewModelTests
    {
        private const ulong FolderId = 4;
        private readonly Account account = new Account(9, "0d7e3c11-0000-4000-8000-000000000009");
        private readonly List<EventDataset> created = new List<EventDataset>();
        private readonly ICalendarApplication application;
        private readonly ILocalizationService localization =
            new Events.Events<ILocalizationService>(call =>
                call.MethodName == "get_CultureInfo" ? CultureInfo.InvariantCulture : call.MethodName == "Localize" ? call.Args[0] : null).Object;
        private readonly ILogger logger = new Events.Events<ILogger>(call => null).Object;
        private readonly CalendarEvent newEvent = new CalendarEvent();

        public AppointmentViewModelTests()
        {
            var events = new Events.Events<IEventDataService>(call =>
            {
                created.Add((EventDataset)call.Args[0]);
                return true;
            });
            var calendar = new Events.Events<ICalendarAccount>(call =>
                call.MethodName == "get_Events" ? events.Object : call.MethodName == "get_Account" ? account : null);
            application = new Events.Events<ICalendarApplication>(call => call.MethodName == "GetAccount" ? calendar.Object : null).Object;
        }

        private AppointmentViewModel Editor(DateTime startUtc, DateTime endUtc)
        {
            var stateService = new AppointmentViewModelStateService(new RecurrenceHelper(localization), newEvent, new AppointmentDataCreatorService(application));
            var general = new AppointmentGeneralViewModel(application, new SpellCheckViewModel(null), localization, logger, null);
            var editor = new AppointmentViewModel(stateService, general, logger) { IsNew = true };
            general.CurrentCalendar = new CalendarIdentifier(account.Id, FolderId);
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
        public void Saving_a_new_event_hands_it_to_the_calendar_accounts_events_as_a_new_dataset()
        {
            var start = new DateTime(2027, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var editor = Editor(start, start.AddHours(1));

            editor.SaveCommand.Execute(null);

            var stored = Assert.Single(Assert.Single(created).Events);
            Assert.Same(newEvent, stored);
            Assert.Equal("Dentist", stored.Summary);
            Assert.Equal(start.Ticks, stored.StartDate);
            Assert.Equal(start.AddHours(1).Ticks, stored.EndDate);
            Assert.Equal(FolderId, stored.FolderId);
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
            Assert.Empty(created);
            Assert.False(editor.ChangesAreSaved);
        }
    }
}
