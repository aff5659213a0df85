/*
 * Lets a bound view pick the automatic-update mode from every AutoUpdateType value, starting from
 * the stored setting; a real change is written back to AutoUpdateSettings, then
 * SilentUpdatePermissionWriter is reset.
 */
using MiraLor.AutoUpdate;
using MiraLor.Controls.FileMenuWindow.About.ViewModels;
using MiraLor.DialogServices;
using Prism.Mvvm;
using System;

namespace SynchronizerApp.ViewModels;
public class UpdateViewModel : BindableBase
{
    private AutoUpdateType selectedUpdateOption;

    public UpdateViewModel(IUpdateInfoDialogService updateInfoDialogSerivce)
    {
        CheckForUpdates = new CheckForUpdatesViewModel(updateInfoDialogSerivce);
        selectedUpdateOption = AutoUpdateSettings.AutoInstallUpdatesType;
        UpdateOptions = Enum.GetValues(typeof(AutoUpdateType));
    }

    public CheckForUpdatesViewModel CheckForUpdates { get; }

    public Array UpdateOptions { get; }

    public AutoUpdateType SelectedUpdateOption
    {
        get => selectedUpdateOption;
        set
        {
            // Setting the same value again skips the change notification, the settings write and
            // the reset.
            if (selectedUpdateOption != value)
            {
                SetProperty(ref selectedUpdateOption, value);
                AutoUpdateSettings.AutoInstallUpdatesType = selectedUpdateOption;
                // Runs only after the new mode has been stored.
                SilentUpdatePermissionWriter.Reset();
            }
        }

    }
}
