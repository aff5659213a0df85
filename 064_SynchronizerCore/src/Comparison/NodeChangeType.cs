namespace Synchronizer.Core.Comparison
{
    /// <summary>
    /// Result of comparing a node with its base state.
    /// </summary>
    public enum NodeChangeType
    {
        None,
        New,
        ContentChange,
        TypeChange,
        MetadataChange,
        Rename,

        RenameAndContentChange,

        Deleted,
        Recreated,
        LocalConflict,
        LocalRenameConflict,

        LocalCancelRename,
        LocalCancelRenameAndContentChange,

        // The arbiter's name for a local rename onto a path that the other side also took.
        RenameConflict = LocalRenameConflict
    }
}
