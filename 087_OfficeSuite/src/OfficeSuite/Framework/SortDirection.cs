using System.ComponentModel;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// The order of a sort; the description of each direction is its SQL keyword
    /// (see <see cref="EnumExtensions.GetDescription"/>).
    /// </summary>
    public enum SortDirection
    {
        [Description("ASC")]
        Ascending = 0,

        [Description("DESC")]
        Descending = 1,

        Undefined = 2,
    }
}
