/*
 * Adapts the cloud save-as view model for use inside a dialog. SaveCore does not save anything
 * itself. It packs the chosen target into a SaveAsCloudFileDialogResult and hands it to the
 * closeDialog callback supplied by whoever created the view model. Every other dependency passes
 * straight to the base constructor, so only this final step differs from the base class.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Results;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System;
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;


internal class SaveAsCloudDialogViewModel : SaveAsCloudViewModel
{
    /// <summary>
    /// Supplied by the creator of the dialog, and invoked once on every SaveCore call to close the
    /// dialog with the result.
    /// </summary>
    private readonly Action<IDialogResult> closeDialog;

    public SaveAsCloudDialogViewModel(IOfficeSuiteUrlBuilder uriBuilder,
        CommonDialogService dialogService,
        SupportedFileTypes fileTypes,
        IBrivoViaService brivoViaService,
        IRecoveryFilesManager recoveryFilesManager,
        Action<IDialogResult> closeDialog,
        IGA4Analytics ga4Analytics,
        ISharedSettingsRepository sharedSettingsRepository,
        ITelreZoIntegration telreZoIntegration,
        ITelreZoLocations telreZoLocations
        ) : base(uriBuilder, dialogService, fileTypes, brivoViaService,
        recoveryFilesManager, ga4Analytics, sharedSettingsRepository,
        telreZoIntegration, telreZoLocations)
    {
        this.closeDialog = closeDialog;
    }

    /// <summary>
    /// The six arguments pass unchanged into the result. The returned task is already complete, so
    /// awaiting it waits on no I/O.
    /// </summary>
    protected override Task SaveCore(string parentId, CloudFileId fileKey,
        string cloudFileName, string cloudPath, string fileType, string localizationKey)
    {
        IDialogResult result = new SaveAsCloudFileDialogResult(parentId, fileKey,
            cloudFileName, cloudPath, fileType, localizationKey);
        closeDialog(result);
        return Task.CompletedTask;
    }
}
