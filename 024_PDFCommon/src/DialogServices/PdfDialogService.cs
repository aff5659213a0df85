/*
 * Opens the PDF editor's dialogs and windows. Most methods resolve a view model from the service
 * locator, create the matching dialog, and hand both to the inherited ShowDialog or ShowWindow
 * with optional parameters and a close callback. The convert dialog instead starts its work first
 * and closes itself when that task completes. Some dialogs are shown directly through WPF
 * ShowDialog and read their result afterwards. Methods that return a dialog result read the value
 * a callback stored once ShowDialog has returned.
 */
using MiraLor.DialogServices;
using MiraLor.Utils;
using PDF.Controls.Annotations;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using PDFCommon.Dialogs;
using PDFCommon.Dialogs.Parameters;
using PDFCommon.ViewModels;
using OfficeSuite;
using OfficeSuite.Localization;
using PDFEditorApp.Dialogs;
using PDFEditorApp.NewFile.Dialogs;
using PDFEditorApp.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using CommonServiceLocator;

namespace PDFCommon.DialogServices
{
    public class PdfDialogService : CommonDialogService
    {
        public Task<ConvertDialogResult> ShowConvertDialog(ConvertDialogParameters parameters)
        {
            // E.g. a source of "report.pdf" puts "PDF" into the localized title format.
            var dialog = new WorkingDialog()
            {
                Title = string.Format(
                    LocalizersRegistry.Localize("ConvertPdfDialogTitle"),
                    Path.GetExtension(parameters.SourceFilePath).TrimStart('.').ToUpper())
            };

            var viewModel = ServiceLocator.Current.GetInstance<ConvertDialogViewModel>();
            // The conversion starts before the dialog is shown, so the work runs while the dialog
            // is open.
            var convertTask = viewModel.Convert(parameters);
            // ContinueWith with no options runs after success, failure or cancellation alike. The
            // dialog therefore always closes, on the UI synchronization context.
            convertTask.ContinueWith(_ => dialog.Close(), TaskScheduler.FromCurrentSynchronizationContext());

            ShowDialog(dialog, viewModel);
            // Callers await the conversion task itself, not a result from the dialog.
            return convertTask;
        }

        public void ShowCompressDialog()
        {
            var viewModel = ServiceLocator.Current.GetInstance<CompressDialogViewModel>();
            var dialog = new CompressDialog();

            ShowDialog(dialog, viewModel);
        }

        public void ShowFlattenDialog()
        {
            var viewModel = ServiceLocator.Current.GetInstance<FlattenDialogViewModel>();
            var dialog = new FlattenDialog();

            ShowDialog(dialog, viewModel);
        }

        public void ShowReadModeWindow(Window owner, ReadModeWidnowParameters parameters, Action<IDialogResult> closeCallback)
        {
            var viewModel = ServiceLocator.Current.GetInstance<ReadModeWindowViewModel>();
            var dialog = new ReadModeWindow();

            // Unlike the dialogs here, read mode goes through ShowWindow and takes an explicit
            // owner window.
            ShowWindow(dialog, viewModel, parameters, closeCallback, owner);
        }

        public void ShowOCROptionsDialog(OCROptionsDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = ServiceLocator.Current.GetInstance<OCROptionsDialogViewModel>();
            var dialog = new OCROptionsDialog();

            ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public bool? ShowDownloadOCRComponentDialog()
        {
            var dialog = new DownloadOCRComponentsDialog();
            // These two dialogs bypass the view model path. They are shown with WPF ShowDialog,
            // and GetResult is cast to a nullable bool.
            dialog.ShowDialog();

            return (bool?)dialog.GetResult();
        }

        public bool? ShowFindOCRQuestionDialog()
        {
            var dialog = new FindOCRDialog();
            dialog.ShowDialog();

            return (bool?)dialog.GetResult();
        }

        public void ShowOCRProgressDialog(OCRPerformDialogParameters parameters, Action<IDialogResult> closedCallback)
        {
            var viewModel = ServiceLocator.Current.GetInstance<OCRPerformViewModel>();
            var dialog = new OCRProgressDialog();

            ShowDialog(dialog, viewModel, parameters, closedCallback);
        }

        public IDialogResult ShowFlattenWarningDialog()
        {
            var viewModel = ServiceLocator.Current.GetInstance<FlattenWarningDialogViewModel>();
            var dialog = new FlattenWarningDialog();

            IDialogResult result = null;
            // Returns whatever the callback stored, or null if the callback had not run by the
            // time ShowDialog returned.
            ShowDialog(dialog, viewModel, null, r => result = r);
            return result;
        }

        /// <summary>
        /// The result stays null when the dialog is closed without Apply.
        /// </summary>
        internal ConvertOptionsResult ShowSelectConvertOptionsDialog(SelectConvertOptionsDialogParameters parameters)
        {
            var viewModel = ServiceLocator.Current.GetInstance<SelectConvertOptionsDialogViewModel>();
            var dialog = new SelectConvertOptionsDialog();

            ConvertOptionsResult result = null;
            // The as cast turns a result of any other type into null too.
            ShowDialog(dialog, viewModel, parameters, r => result = r as ConvertOptionsResult);
            return result;
        }

        public void ShowTranslateDialog(TranslateFileParameters parameters)
        {
            var viewModel = ServiceLocator.Current.GetInstance<TranslateFileViewModel>();
            var dialog = new TranslateDialog();

            ShowDialog(dialog, viewModel, parameters);
        }

        public void ShowNoCancelMessageBox(NoCancelMessageBoxParameters parameters)
        {
            // A message box with a single button, filled straight from the parameters with no view
            // model.
            var dialog = new NoCancelMessageBoxDialog()
            {
                Title = parameters.Title,
                Text = parameters.Message,
                MessageBoxImage = parameters.Image,
                ButtonText = parameters.ButtonText,
                ButtonCommand = parameters.ButtonCommand
            };

            dialog.ShowDialog();
        }

        public void ShowDigitalSignatureDialog(SignatureWidget widget, PdfDocumentViewModel pdfViewModel,
            Action<IDialogResult> closedCallback)
        {
            var dialog = new ConfigureSignatureDialog();
            // This view model is built directly from the widget and the document view model rather
            // than from the service locator, and no parameters object is passed.
            var viewModel = new ConfigureSignatureViewModel(widget, pdfViewModel);

            ShowDialog(dialog, viewModel, null, closedCallback);
        }
    }
}
