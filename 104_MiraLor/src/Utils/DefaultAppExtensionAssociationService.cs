/*
 * Opens the external default-app selection dialog for one file extension and blocks the caller
 * until that dialog process exits.
 */
namespace MiraLor.Utils;

using System.Diagnostics;

public class DefaultAppExtensionAssociationService : IDefaultAppExtensionAssociationService
{
    public void SetDefaultApp(string extension)
    {
        var showDefaultAppSelectionDialogInfo = new ProcessStartInfo
        {
            FileName = "ShowDefaultAppSelectionDialog.exe",
            Arguments = extension
        };

        var showDefaultAppSelectionDialogProc = Process.Start(showDefaultAppSelectionDialogInfo);
        // Process.Start can return null, in which case there is nothing to wait for and the method
        // returns at once.
        showDefaultAppSelectionDialogProc?.WaitForExit();
    }
}
