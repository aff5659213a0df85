using QuareFen.LocalStorage;

namespace QuareFen.Configuration.LocalStorageSettings;

/// <summary>
/// Chooses whether settings data is loaded lazily or eagerly.
/// </summary>
public enum DataLoadingMode
{
    Lazy,
    Eager
}
