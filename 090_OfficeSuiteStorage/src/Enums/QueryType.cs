using System.ComponentModel;

namespace OfficeSuite.Storage.Enums
{
    /// <summary>
    /// The kind of statement a query translator writes; each description is its SQL keyword.
    /// </summary>
    public enum QueryType
    {
        None = 0,

        [Description("SELECT")]
        Select,

        [Description("COUNT")]
        Count,

        [Description("DELETE")]
        Delete,
    }
}
