/*
 * Uninstall state: None, InProgress or Success.
 */
namespace SynchronizerApp.ViewModels;

public enum UninstallStatus
{
    None,

    InProgress,

    Success
}
