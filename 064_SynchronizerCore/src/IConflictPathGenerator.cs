namespace Synchronizer.Core
{
    /// <summary>
    /// Gives the path that a conflicting local item is moved to, beside it, before the other side's
    /// version takes its place.
    /// </summary>
    public interface IConflictPathGenerator
    {
        string GetConflictPath(string fullPath, bool isDirectory);
    }
}
