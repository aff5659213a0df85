using QuareFen.LocalStorage;

namespace QuareFen.Configuration.LocalStorageSettings;

/// <summary>
/// Chooses whether settings data is loaded lazily or eagerly.
/// </summary>
public enum DataLoadingMode
{
    Lazy,
    Eager,
    /// <summary>
    /// Reads the values as the file holds them now (as Lazy does: through the store on each read), for a reader
    /// such as the settings migrator that must see what another process has written.
    /// </summary>
    FromDisk,
    /// <summary>
    /// Reads the values that the store holds once it is loaded (as Lazy does), for a read-only peek such as the tip of
    /// the day's next-tip check.
    /// </summary>
    Initialized
}
