namespace MiraLor
{
    /// <summary>
    /// Thrown when the open files folder cannot be cleared or made again.
    /// </summary>
    internal class OpenFileManagerAccessDeniedException : MiraLor.Exceptions.OpenFilesManagerException
    {
        public OpenFileManagerAccessDeniedException(string directory)
            : base($"Access to the open files folder '{directory}' was denied.")
        {
        }
    }
}
