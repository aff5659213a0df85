/*
 * Lets a stored string be cast explicitly to a collection of WeekDay values by assigning it as the
 * SerializedValue.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Storage.Collections
{
    public class SingleDayOfWeekCollection : SingleColumnCollection<WeekDay>
    {
        public static explicit operator SingleDayOfWeekCollection(
            string source)
        {
            return new SingleDayOfWeekCollection
            {
                SerializedValue = source
            };
        }
    }
}
