namespace QuareFen.RecentFiles.JsonSerialization
{
    /// <summary>
    /// The recent folders file's root object.
    /// </summary>
    public class RecentFolderData
    {
        public RecentFolder[] Folders { get; set; }
    }
}
