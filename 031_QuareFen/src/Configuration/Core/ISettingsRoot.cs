namespace QuareFen.Configuration.Core;

/// <summary>
/// Guards used before settings are read or written: loaded data, same thread.
/// </summary>
internal interface ISettingsRoot
{
    /// <summary>
    /// Throws if settings data is not loaded.
    /// </summary>
    void VerifyIsOpen();

    /// <summary>
    /// Verifies if called from the same thread start operations on the settings root.
    /// </summary>
    void VerifyAccess();
}
