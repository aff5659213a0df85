using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    public class InvitationStatusTests
    {
        [Fact]
        public void AnsweredStatusesRoundTrip_TheRestNeedAnAction_AndTheOrganizerIsTheAcceptingChair()
        {
            Assert.Equal(ParticipationStatus.Declined, ParticipationStatus.Declined.ToInviteeStateType().ToParticipationStatus());
            Assert.Equal(AppointmentInviteeStateType.NeedsAction, ParticipationStatus.Delegated.ToInviteeStateType());
            Assert.Equal(ParticipationStatus.Accepted, AppointmentInviteeStateType.Organizer.ToParticipationStatus());

            Assert.Equal("OSM_ParticipantRole_Chair", ParticipationStatusLight.Organizer.GetLocalizedStringKey());
            Assert.Equal("OSM_InvitationStatusTentative", ParticipationStatusLight.Tentative.GetLocalizedStringKey());
        }
    }
}
