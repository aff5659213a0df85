/*
 * Attendee roles whose Description attributes hold the iCalendar role tokens, with None mapped to
 * an empty string so it has no token.
 */
using System.ComponentModel;

namespace OfficeSuite.Organizer.Common.Enums
{
    public enum ParticipationRole
    {
        [Description("")]
        None = 0,

        [Description("CHAIR")]
        Chair = 1,

        [Description("REQ-PARTICIPANT")]
        Required = 2,

        [Description("OPT-PARTICIPANT")]
        Optional = 3,

        [Description("NON-PARTICIPANT")]
        NonParticipant = 4
    }
}
