namespace OfficeSuite.Organizer.Wpf;

/// <summary>
/// Provides methods of retrieving embedded resources.
/// </summary>
public interface IResourceManager
{
    /// <summary>
    /// Returns a file path for the named resource.
    /// </summary>
    string GetResourceFilePath(string name);
}
