namespace MiraLor.Controls.FileMenuWindow.Common
{
    /// <summary>
    /// Specifies the possible types of sorting when displaying files. Values are persisted in (eg. Properties.Settings).
    /// </summary>
    public enum FilesSortType
    {
        /// <summary>
        /// Sort by name (ascending)
        /// </summary>
        SortByNameAsc,

        /// <summary>
        /// Sort by name (descending)
        /// </summary>
        SortBytNameDesc,

        /// <summary>
        /// Sort by date modified (ascending)
        /// </summary>
        SortByDateModifiedAsc,

        /// <summary>
        /// Sort by date modified (descending)
        /// </summary>
        SortByDateModifiedDesc,
    }
}
