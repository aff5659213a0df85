/*
 * Orders invitee states so that the organizer comes before every other state. Equal states give 0,
 * and any other pair of different states gives 1.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Enums;

namespace GalreRex.Calendar.Wpf.Comparers
{
    public class AppointmentInviteeSortComparer : IComparer<AppointmentInviteeStateType>
    {
        public int Compare(AppointmentInviteeStateType x, AppointmentInviteeStateType y)
        {
            int equals;
            if (x == y)
            {
                equals = 0;
            }
            else if (x == AppointmentInviteeStateType.Organizer && y != AppointmentInviteeStateType.Organizer)
            {
                // A negative result sorts x first, for example Organizer against any non-organizer
                // state.
                equals = -1;
            }
            else
            {
                equals = 1;
            }
            return equals;
        }
    }
}
