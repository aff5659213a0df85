using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Storage.Collections
{
    /// <summary>
    /// Strings kept in one column, as one serialized value.
    /// </summary>
    [ComplexType]
    public class SingleColumnStringCollection : SingleColumnCollection<string>
    {
        public static explicit operator SingleColumnStringCollection(string source)
        {
            return new SingleColumnStringCollection
            {
                SerializedValue = source
            };
        }

        public static explicit operator SingleColumnStringCollection(List<string> source)
        {
            var collection = new SingleColumnStringCollection();
            source.ForEach(collection.Add);
            return collection;
        }
    }
}
