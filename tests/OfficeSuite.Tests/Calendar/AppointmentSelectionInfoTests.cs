using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Xunit;

namespace OfficeSuite.Tests.Calendar
{
    /// <summary>
    /// What a selection in the calendar's schedule allows, from the IAppointmentSelectionInfoFactory that the
    /// Organizer's presentation registrations give it: an invitation from someone else is the attendee's, with its
    /// stored answer; one that the account's own address organizes (after "mailto:", in any case) is the organizer's;
    /// a rootless occurrence is marked so; one occurrence in a folder that can't be edited marks the whole selection.
    /// </summary>
    [Collection("ServiceLocator")]
    public class AppointmentSelectionInfoTests
    {
        private static readonly Account Account = new Account(6, "5c2d7e11-0000-4000-8000-000000000006");

        private static Occurrence Occurrence(ulong folderId, string organizer, OccurrenceType type, ParticipationStatusLight? answer) => new Occurrence
        {
            Id = new OccurrenceId(Account, 9, 0), TimeSpan = new DateTimeSpan(DateTime.Today, DateTime.Today.AddHours(1)),
            Name = "Review", AllDayEvent = false, OccurrenceType = type, Location = "", OrganizerName = "", OrganizerAddress = organizer,
            IsReadOnly = false, FolderId = folderId, Transparency = default, EventStatus = ParticipationStatus.Confirmed,
            AttendeeStatus = answer, Color = "", IsMeeting = true, ComponentId = "review"
        };

        [Fact]
        public void The_selection_tells_organizer_from_attendee_marks_rootless_occurrences_and_folders_that_cannot_be_edited()
        {
            var folders = new Dictionary<ulong, Folder>
            {
                [1] = new Folder { Name = "Mine", Local = true, Components = CalendarComponents.VEvent },
                [2] = new Folder { Name = "Holidays", Local = true, Components = CalendarComponents.VEvent, FolderFlags = FolderFlags.Subscription },
            };
            var folderService = new CalendarDatasetEventListenerTests.Events<IFolderDataService>(call => folders[(ulong)call.Args[0]]).Object;
            var calendarAccount = new CalendarDatasetEventListenerTests.Events<ICalendarAccount>(call => folderService).Object;
            var application = new CalendarDatasetEventListenerTests.Events<IApplication>(
                call => call.MethodName == nameof(IApplication.GetMailAddress) ? "me@example.org" : (object)calendarAccount).Object;
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddOrganizerPresentationServices();
            scope.Services.AddSingleton<IApplication>(application);
            var factory = scope.BuildContainer().ServiceProvider.GetService<IAppointmentSelectionInfoFactory>();

            var invitation = factory.CreateSelectionInfo(new[] { Occurrence(1, "mailto:Boss@Example.org", OccurrenceType.Rootless, ParticipationStatusLight.Accepted) });
            Assert.True(invitation.IsAttendee);
            Assert.False(invitation.IsOrganizer);
            Assert.True(invitation.IsRootlessEvent);
            Assert.True(invitation.IsDeletable);

            var own = factory.CreateSelectionInfo(new[] { Occurrence(1, "mailto:ME@example.org", OccurrenceType.Single, null) });
            Assert.True(own.IsOrganizer);
            Assert.False(own.IsRootlessEvent);

            var both = factory.CreateSelectionInfo(new[] { Occurrence(1, "", OccurrenceType.Single, null), Occurrence(2, "", OccurrenceType.Single, null) });
            Assert.True(both.IsMultiSelection);
            Assert.False(both.IsDeletable);
        }
    }
}
