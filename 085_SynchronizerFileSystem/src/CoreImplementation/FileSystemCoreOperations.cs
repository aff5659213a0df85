namespace Synchronizer.FileSystem.CoreImplementation
{
    /// <summary>
    /// The synchroniser's core file-system operations, one for the app (its DependencyConfig registers it as a
    /// singleton). No code calls a member of it yet, so it holds none; the operations themselves are FileSystemFacade's.
    /// </summary>
    public class FileSystemCoreOperations
    {
    }
}
