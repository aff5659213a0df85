/*
 * Lists the outcomes of acquiring an app module, as returned by IAppModuleInstaller.GetAsync.
 */
namespace QuareFen.Windows.Installations;

public enum AppAcquireResult
{
    Installed,
    Failed,
    HandedOff,
    Success,
    Canceled,
    OtherError
}
