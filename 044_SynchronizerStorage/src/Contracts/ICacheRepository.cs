namespace Synchronizer.Storage.Contracts;

/// <summary>
/// Cache for in-app purchase statuses, kept as one serialized string.
/// </summary>
public interface ICacheRepository
{
    /// <summary>
    ///     Get inApp statuses cache value
    /// </summary>
    string GetInAppStatuses();

    /// <summary>
    ///     Set inApp statuses cache value
    /// </summary>
    void SetInAppStatuses(string value);
}
