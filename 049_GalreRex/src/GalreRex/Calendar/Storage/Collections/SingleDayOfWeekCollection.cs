using GalreRex.Calendar.Domain;
using GalreRex.Storage.Collections;

namespace GalreRex.Calendar.Storage.Collections
{
    /// <summary>
    /// Weekdays kept as text in one column. The string cast only wraps the stored text.
    /// </summary>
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
