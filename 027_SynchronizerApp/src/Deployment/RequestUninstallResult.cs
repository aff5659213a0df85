/*
 * The two outcomes of an uninstall request: Exit or Continue.
 */
namespace SynchronizerApp.Deployment;

internal enum RequestUninstallResult
{
    Exit,
    Continue
}
