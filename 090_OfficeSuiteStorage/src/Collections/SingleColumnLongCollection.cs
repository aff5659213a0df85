using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Storage.Collections
{
    /// <summary>
    /// Numbers kept as text in one column, such as the recurrence ids of an event's changed or
    /// deleted occurrences. The string cast only wraps the stored text.
    /// </summary>
    public class SingleColumnLongCollection : SingleColumnCollection<long>
    {
        public static explicit operator SingleColumnLongCollection(string source)
        {
            return new SingleColumnLongCollection
            {
                SerializedValue = source
            };
        }
    }
}
