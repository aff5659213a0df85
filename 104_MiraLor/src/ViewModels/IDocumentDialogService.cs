/*
 * Adds document-specific dialogs to the tip-of-the-day and generic error services. Some dialogs
 * return at once, some report through result callbacks, one returns a tuple of two flags and one
 * is awaited for a string.
 */
using MiraLor.DialogServices;
using MiraLor.Utils.FilesConversion;

using QuareFen.Framework.Wpf.DialogService;

using System;
using System.Threading.Tasks;

namespace MiraLor.ViewModels
{
    public interface IDocumentDialogService : IDriveTipOfTheDayDialogService, IGenericErrorService
    {
        void ShowDownloadBrivoViaFileDialog(IDialogParameters parameters, Action<IDialogResult> result);
        void ShowDownloadTelreZoTipOfTheDayDialog();
        void ShowOpenTelreZoDialog(IDialogParameters dialogParameters);
        void ShowTagManagerConfig();
        /// <summary>
        /// The result arrives through the callback when the dialog closes, not as a return value.
        /// </summary>
        void ShowSignInToEditDialog(Action<IDialogResult> closedCallback);
        void ShowContinueEditingDialog(Action<IDialogResult> closedCallback);
        (bool IsAccepted, bool Except) ShowConvertAndOpenConfirmation(string sourceFileFormat);
        /// <summary>
        /// Awaitable result of the conversion dialog, taking a converter view model and its
        /// parameters.
        /// </summary>
        Task<string> ShowConvertToOfficeDocument(FileConverterViewModel converter, FileConvertParameters parameters);
    }
}
