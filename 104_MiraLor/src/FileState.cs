namespace MiraLor
{
    /// <summary>
    /// State of a file that a document program has open, kept in the open files list by name.
    /// </summary>
    public enum FileState
    {
        Opening,
        Opened,
        OpenedModified,
        OpenedModifiedWithCollaboration,
        Modified,
        Locked,
        Recover,
        Recovered
    }
}
