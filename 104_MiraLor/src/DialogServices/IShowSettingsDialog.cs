/*
 * Shows the settings dialog through a single parameterless method.
 */
namespace MiraLor.DialogServices;

public interface IShowSettingsDialog
{
    void ShowSettingsDialog();
}
