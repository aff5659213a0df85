/*
 * Sort order enum whose Description attributes hold ASC or DESC text.
 */
using System.ComponentModel;

namespace OfficeSuite.Storage.Enums
{
    public enum SortDirection
    {
        /// <summary>
        /// Value zero, so an unset SortDirection defaults to ascending.
        /// </summary>
        [Description("ASC")]
        Ascending = 0,

        [Description("DESC")]
        Descending = 1,
    }
}
