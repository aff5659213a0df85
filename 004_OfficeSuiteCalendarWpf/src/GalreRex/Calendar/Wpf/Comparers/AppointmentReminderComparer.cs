/*
 * Treats two reminder view models as equal only when their time type, time value and start time
 * all match, and a null equals only another null. The hash uses just type and value, so reminders
 * that differ only in start time share a hash but still compare unequal.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

namespace GalreRex.Calendar.Wpf.Comparers
{
    public class AppointmentReminderComparer : EqualityComparer<AppointmentReminderViewModel>
    {
        public override bool Equals(AppointmentReminderViewModel x, AppointmentReminderViewModel y)
        {
            var equals = false;
            if (x == null && y == null)
            {
                equals = true;
                return equals;
            }
            if (x == null || y == null)
            {
                return equals;
            }

            // Type and value are checked first, and any mismatch returns false at once.
            if (x.TimeType != y.TimeType || x.TimeValue != y.TimeValue)
            {
                return equals;
            }
            var xStart = x.StartAtTime;
            var yStart = y.StartAtTime;
            if (xStart != yStart)
            {
                return equals;
            }
            if (x.StartAtTime == y.StartAtTime)
            {
                equals = true;
            }
            return equals;
        }

        public override int GetHashCode(AppointmentReminderViewModel obj)
        {
            unchecked
            {
                // The type hash is multiplied by 397 before the XOR so the two parts do not simply
                // cancel, and unchecked lets the product wrap on overflow instead of throwing.
                return (obj.TimeType.GetHashCode()*397) ^ obj.TimeValue.GetHashCode();
            }
        }
    }
}
