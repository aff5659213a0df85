using System.Linq;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.Calendar
{
    /// <summary>
    /// 004's people window's view model, as the event window hands it the event's invitees: deleting a row.
    /// </summary>
    public class AppointmentPeopleViewModelTests
    {
        [Fact]
        public void DeletingAnInviteeSelectsTheRowBeforeItAndRecordsTheRemoval()
        {
            var stateManager = new InviteeViewModelStateManager();
            var invitees = new[] { "ann@example.org", "bob@example.org", "cy@example.org" }
                .Select(address => new AppointmentInviteeViewModel(new RecipientViewModel(address, address), AppointmentInviteeStateType.Unknown,
                    CalendarAttendeeRole.RequiredAttendee, address, true, null, stateManager, null))
                .ToList();
            var people = new AppointmentPeopleViewModel(stateManager, null, null, null, invitees, null, "me@example.org", true);
            people.ClearHasChanges();
            Assert.False(people.HasChanges);

            people.DeleteInviteeAndUpdateSelectionCommand.Execute(invitees[1]);

            Assert.Same(invitees[0], people.SelectedInvitee);
            Assert.Equal(new[] { invitees[0], invitees[2] }, people.Invitees);
            Assert.Contains(invitees[1], stateManager.RemovedInvitees);
            Assert.True(people.HasChanges);
        }
    }
}
