/*
 * A local-folder save view model used inside the Save As dialog: instead of writing the file, it
 * hands the chosen path, file type and extension back through the dialog's closeDialog callback.
 */
using System;
using System.Threading.Tasks;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Results;
using MiraLor.OfficeSuiteUrl;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

internal class SaveAsLocalDialogViewModel : SaveAsLocalViewModel
{
    private readonly Action<IDialogResult> closeDialog;

    public SaveAsLocalDialogViewModel(
        string root,
        IOfficeSuiteUrlBuilder urlBuilder,
        CommonDialogService dialogService,
        SupportedFileTypes fileTypes,
        Action<IDialogResult> closeDialog,
        IBrivoViaService brivoVia,
        ITelreZoIntegration telreZoIntegration,
        ITelreZoLocations telreZoLocations)
        : base(root, urlBuilder, dialogService, fileTypes, brivoVia, telreZoIntegration, telreZoLocations)
    {
        this.closeDialog = closeDialog;
    }

    /// <summary>
    /// Replaces the base save, which writes through the main window. Here the values are wrapped in
    /// SaveAsLocalFileDialogResult and the dialog closes synchronously, so the returned task is
    /// already complete.
    /// </summary>
    protected override Task SaveCore(string fullPath, string fileType, string saveExtension)
    {
        var saveAsDialogResult = new SaveAsLocalFileDialogResult(fullPath, fileType, saveExtension);
        closeDialog.Invoke(saveAsDialogResult);
        return Task.CompletedTask;
    }
}
