/*
 * Opens the PDF-specific dialogs and windows. Most methods resolve a view model from the global
 * service locator, create the view, and hand both to the inherited ShowDialog or ShowWindow with
 * any parameters and close callback. The download-OCR and find-OCR prompts bypass that path: each
 * calls the dialog's own ShowDialog and casts its GetResult value to bool?. Conversion differs in
 * that the work starts before its dialog is shown, and the dialog is closed once the conversion
 * task finishes.
 */
using System.IO;
using System.Threading.Tasks;
using MiraLor.Utils;
using PDFCommon.Dialogs;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using PDFCommon.ViewModels;
using PDFEditorApp.Dialogs;
using CommonServiceLocatorNew = CommonServiceLocator.ServiceLocator;
using Localize = OfficeSuite.Localization.LocalizersRegistry;

namespace PDFCommon.DialogServices
{
    public class PdfDialogService : MiraLor.DialogServices.CommonDialogService
    {
        public Task<ConvertDialogResult> ShowConvertDialog(ConvertDialogParameters parameters)
        {
            var viewModel = CommonServiceLocatorNew.Current.GetInstance<ConvertDialogViewModel>();
            // Title example: a source path ending in "report.docx" gives ".docx", trimmed to
            // "docx" and upper-cased to "DOCX" for the localized format string. A path with no
            // extension yields an empty string, and SourceFilePath must not be null.
            var dialog = new WorkingDialog
            {
                Title = string.Format(
                    Localize.Localize("ConvertPdfDialogTitle"),
                    Path.GetExtension(parameters.SourceFilePath).TrimStart('.').ToUpper())
            };

            // The conversion starts before the dialog is shown, so the close continuation can be
            // attached first; the caller receives this same task.
            var convertResult = viewModel.Convert(parameters);
            // The continuation runs whether the task succeeds, faults or is cancelled. It is
            // marshalled to the calling thread's synchronization context so the window is closed
            // on its UI thread. FromCurrentSynchronizationContext throws if the calling thread has
            // no context.
            convertResult.ContinueWith(_ => dialog.Close(), TaskScheduler.FromCurrentSynchronizationContext());

            ShowDialog(dialog, viewModel, null, null);

            // Awaiting the returned task yields the ConvertDialogResult or surfaces any conversion
            // exception.
            return convertResult;
        }

        public void ShowCompressDialog()
        {
            var viewModel = CommonServiceLocatorNew.Current.GetInstance<CompressDialogViewModel>();
            var dialog = new CompressDialog();

            ShowDialog(dialog, viewModel, null, null);
        }

        public void ShowFlattenDialog()
        {
            var viewModel = CommonServiceLocatorNew.Current.GetInstance<FlattenDialogViewModel>();
            var dialog = new FlattenDialog();

            ShowDialog(dialog, viewModel, null, null);
        }

        public void ShowReadModeWindow(System.Windows.Window owner, ReadModeWidnowParameters parameters, System.Action<QuareFen.Framework.Wpf.DialogService.IDialogResult> closeCallback)
        {
            var viewModel = CommonServiceLocatorNew.Current.GetInstance<ReadModeWindowViewModel>();
            var dialog = new ReadModeWindow();

            // Unlike the other methods, this one goes through ShowWindow and passes an explicit
            // owner window.
            ShowWindow(dialog, viewModel, parameters, closeCallback, owner);
        }

        public void ShowOCROptionsDialog(OCROptionsDialogParameters parameters, System.Action<QuareFen.Framework.Wpf.DialogService.IDialogResult> closedCallback)
        {
            var viewModel = CommonServiceLocatorNew.Current.GetInstance<OCROptionsDialogViewModel>();
            var dialog = new PDFEditorApp.NewFile.Dialogs.OCROptionsDialog();

            ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public bool? ShowDownloadOCRComponentDialog()
        {
            var dialog = new DownloadOCRComponentsDialog();
            dialog.ShowDialog();
            // The result is read only after the dialog's ShowDialog call returns.
            return (bool?)dialog.GetResult();
        }

        public bool? ShowFindOCRQuestionDialog()
        {
            var dialog = new FindOCRDialog();
            dialog.ShowDialog();
            return (bool?)dialog.GetResult();
        }

        public void ShowOCRProgressDialog(OCRPerformDialogParameters parameters, System.Action<QuareFen.Framework.Wpf.DialogService.IDialogResult> closedCallback)
        {
            var viewModel = CommonServiceLocatorNew.Current.GetInstance<OCRPerformViewModel>();
            var dialog = new OCRProgressDialog();

            ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public QuareFen.Framework.Wpf.DialogService.IDialogResult ShowFlattenWarningDialog()
        {
            var viewModel = CommonServiceLocatorNew.Current.GetInstance<FlattenWarningDialogViewModel>();
            var dialog = new FlattenWarningDialog();
            QuareFen.Framework.Wpf.DialogService.IDialogResult result = null;
            // result stays null unless the callback has run by the time ShowDialog returns, so
            // callers must handle a null result.
            ShowDialog(dialog, viewModel, null, (r) => result = r);
            return result;
        }
    }
}
