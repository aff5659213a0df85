/*
 * Treats two invitee view models as equal when the address strings of their email addresses match,
 * so a set or dictionary keyed by this comparer keeps one entry per address. The hash comes from
 * that same string, so equal invitees always hash alike.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

namespace GalreRex.Calendar.Wpf.Comparers
{
    public class AppointmentInviteeComparer : EqualityComparer<AppointmentInviteeViewModel>
    {
        public override bool Equals(AppointmentInviteeViewModel x, AppointmentInviteeViewModel y)
        {
            var equals = false;
            // Two nulls are equal; when exactly one side is null, the result stays false.
            if (x == null && y == null)
            {
                equals = true;
            }
            else if (x != null && y != null)
            {
                if ((x.EmailAddress.Address == y.EmailAddress.Address) &&
                    (x.EmailAddress.Address == y.EmailAddress.Address))
                {
                    equals = true;
                }
            }
            return equals;
        }

        public override int GetHashCode(AppointmentInviteeViewModel obj)
        {
            unchecked
            {
                return obj.EmailAddress.Address == null ? 0 : obj.EmailAddress.Address.GetHashCode();
            }
        }
    }
}
