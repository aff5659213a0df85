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
    }
}
