/*
 * Seven app install states, with Unknown as 0 and therefore the default value.
 */
namespace MiraLor.ViewModels.AppSwitcher;

public enum AppSwitcherAppStateEnum
{
    Unknown,
    Installed,
    NotInstalled,
    Preparing,
    Installing,
    ErrorInstalling,
    Uninstalling
}
