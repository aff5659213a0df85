/*
 * Statuses numbered 0 to 9, each with its text token in a Description attribute. They cover
 * confirmed and cancelled states, attendee replies, delegation, and completed or in-process
 * states, and None has an empty token.
 */
using System.ComponentModel;

namespace OfficeSuite.Organizer.Common.Enums
{
    public enum ParticipationStatus
    {
        [Description("")]
        None = 0, // undefined

        [Description("CONFIRMED")]
        Confirmed = 1,

        [Description("CANCELLED")]
        Cancelled = 2,

        [Description("NEEDS-ACTION")]
        NeedsAction = 3,

        [Description("ACCEPTED")]
        Accepted = 4,

        [Description("DECLINED")]
        Declined = 5,

        [Description("TENTATIVE")]
        Tentative = 6,

        [Description("DELEGATED")]
        Delegated = 7,

        [Description("COMPLETED")]
        Completed = 8,

        [Description("IN-PROCESS")]
        InProcess = 9,
    }
}
