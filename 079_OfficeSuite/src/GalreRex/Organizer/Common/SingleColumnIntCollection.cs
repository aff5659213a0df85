/*
 * Gives the base set-backed collection an int element type, plus explicit casts from a separated
 * string or an int list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace OfficeSuite.Organizer.Common
{
    [ComplexType]
    public class SingleColumnIntCollection : SingleColumnCollection<int>
    {
        public static explicit operator SingleColumnIntCollection(string source)
        {
            // Parses through the SerializedValue setter: null or empty yields an empty collection,
            // while "3|5|3" yields {3, 5}.
            return new SingleColumnIntCollection { SerializedValue = source };
        }

        public static explicit operator SingleColumnIntCollection(List<int> source)
        {
            var collection = new SingleColumnIntCollection();
            // Items go into the base HashSet one at a time, so duplicates in the list collapse.
            source.ForEach(collection.Add);
            return collection;
        }
    }
}
