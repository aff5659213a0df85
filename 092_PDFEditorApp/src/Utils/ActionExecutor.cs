/*
 * Turns a requested ExtraAction into work in the running editor. Some cases only publish a
 * TabSelectedEvent through the injected event aggregator. Others run a routed PDFCommands command
 * against PDFApplication.MainWindow. The create cases open dialogs and then close the optional
 * file menu on success. When a restricted command's CanExecute fails, Execute either warns about a
 * signed document through ShowSignedMessage or calls TrySetPassword, which keeps asking for the
 * owner password until the document accepts it or the user cancels. Conversion from office files
 * writes to a temporary PDF and passes the dialog outcome to HandleConvertResult.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using MiraLor.Banderols.UI.RestrictionsInfoBanderol;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices;
using MiraLor.FileDialogs;
using MiraLor.Utils;
using MiraLor.ViewModels;
using QuareFen.Framework.Wpf.DialogService;
using OfficeSuite.Localization;
using PDF.Controls;
using PDFCommon;
using PDFCommon.DialogServices;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.PubSubEvents;
using PDFEditorApp.ViewModels;
using PDFEditorApp.Views.Ribbon.Tabs;
using Prism.Events;
using System;
using System.IO;

namespace PDFEditorApp.Utils;

/// <summary>
/// Service for executing extra actions in PDF Extra
/// </summary>
public class ActionExecutor
{
    /// <summary>
    /// Used only to publish TabSelectedEvent for the cases that switch ribbon tabs.
    /// </summary>
    private readonly IEventAggregator messenger;
    /// <summary>
    /// Optional: every use goes through ?., so when it is null the create and convert flows still
    /// run but nothing is closed afterwards.
    /// </summary>
    private readonly IFileMenu? fileMenu;

    /// <summary>
    /// Constructs a new instance of <see cref="ActionExecutor"/>
    /// </summary>
    /// <param name="messenger">The messenger instance</param>
    /// <param name="fileMenu">The file menu instance</param>
    public ActionExecutor(IEventAggregator messenger, IFileMenu? fileMenu = null)
    {
        this.messenger = messenger;
        this.fileMenu = fileMenu;
    }

    /// <summary>
    /// Executes an extra action
    /// </summary>
    /// <param name="feature">The feature</param>
    /// <exception cref="NotSupportedException">The feature is not supported</exception>
    public void Execute(ExtraAction feature)
    {
        // Each case does its own work and breaks. ExtraAction.None does nothing, and any value
        // without a case throws NotSupportedException.
        switch (feature)
        {
            case ExtraAction.EditTextAndImages:
                // The tab is published before the permission check, so the Edit tab is shown even
                // when editing is not allowed.
                messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.Edit);

                // When content editing can't start, a warning appears only for a signed document.
                // Otherwise the tab switch is the whole result and no message is shown.
                if (!PDFCommands.SwitchEditing.CanExecute(DocumentViewInteractionMode.EditContent, PDFApplication.MainWindow))
                {
                    if (PDFApplication.ActivePdfDocumentViewModel?.Document?.IsSigned == true)
                    {
                        ShowSignedMessage("NoPermissionsToEditDocument");
                    }
                }

                break;
            case ExtraAction.EditForms:
                messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.Form);

                // Same pattern as the text-editing case, but for form editing: an unsigned
                // document that refuses the mode gets no message.
                if (!PDFCommands.SwitchEditing.CanExecute(DocumentViewInteractionMode.EditForm, PDFApplication.MainWindow))
                {
                    if (PDFApplication.ActivePdfDocumentViewModel?.Document?.IsSigned == true)
                    {
                        ShowSignedMessage("NoPermissionsToEditDocument");
                    }
                }

                break;
            case ExtraAction.FillAndSign:
                messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.FillAndSign);
                break;
            case ExtraAction.Protect:
                messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.Protect);
                break;
            case ExtraAction.ReviewAndAnnotate:
                messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.Annotate);
                break;
            case ExtraAction.Compress:
                // Three outcomes: run when allowed, warn when the document is signed, or else ask
                // for the owner password and run once it is accepted.
                if (PDFCommands.Compress.CanExecute(null, PDFApplication.MainWindow))
                {
                    PDFCommands.Compress.Execute(null, PDFApplication.MainWindow);
                }
                else if (PDFApplication.ActivePdfDocumentViewModel?.Document?.IsSigned == true)
                {
                    ShowSignedMessage("NoPermissionsToPerformThisTask");
                }
                else
                {
                    // Compress runs after a successful password without checking CanExecute again,
                    // unlike RecognizeText below.
                    if (TrySetPassword())
                    {
                        PDFCommands.Compress.Execute(null, PDFApplication.MainWindow);
                    }
                }
                break;
            case ExtraAction.CreateBlankDocument:
                CreateBlankDocument();
                break;
            case ExtraAction.CreateFromImage:
                CreateFromImage();
                break;
            case ExtraAction.CreateFromClipboard:
                CreateFromClipboaard();
                break;
            case ExtraAction.GoToPrint:
                // Opens the file menu on its Print page rather than printing directly.
                PDFApplication.MainWindow.ShowFileMenu(true, "Print");
                break;
            case ExtraAction.ConvertToWord:
                // Because || short-circuits, the password prompt appears only when the export
                // can't run. If the prompt is cancelled or no document is active, TrySetPassword
                // returns false and nothing is exported. The other conversion cases below follow
                // the same pattern.
                if (PDFCommands.ExportToWord.CanExecute(null, PDFApplication.MainWindow) || TrySetPassword())
                {
                    PDFCommands.ExportToWord.Execute(null, PDFApplication.MainWindow);
                }
                break;
            case ExtraAction.ConvertToEPub:
                if (PDFCommands.ExportToEPub.CanExecute(null, PDFApplication.MainWindow) || TrySetPassword())
                {
                    PDFCommands.ExportToEPub.Execute(null, PDFApplication.MainWindow);
                }
                break;
            case ExtraAction.ConvertToExcel:
                if (PDFCommands.ExportToExcel.CanExecute(null, PDFApplication.MainWindow) || TrySetPassword())
                {
                    PDFCommands.ExportToExcel.Execute(null, PDFApplication.MainWindow);
                }
                break;
            case ExtraAction.ConvertToImage:
                if (PDFCommands.ConvertToImage.CanExecute(null, PDFApplication.MainWindow) || TrySetPassword())
                {
                    PDFCommands.ConvertToImage.Execute(null, PDFApplication.MainWindow);
                }
                break;
            case ExtraAction.ConvertToHtml:
                if (PDFCommands.ExportToHtml.CanExecute(null, PDFApplication.MainWindow) || TrySetPassword())
                {
                    PDFCommands.ExportToHtml.Execute(null, PDFApplication.MainWindow);
                }
                break;
            case ExtraAction.ConvertToRtf:
                if (PDFCommands.ExportToRtf.CanExecute(null, PDFApplication.MainWindow) || TrySetPassword())
                {
                    PDFCommands.ExportToRtf.Execute(null, PDFApplication.MainWindow);
                }
                break;
            case ExtraAction.ConvertToPowerpoint:
                if (PDFCommands.ExportToPowerpoint.CanExecute(null, PDFApplication.MainWindow) || TrySetPassword())
                {
                    PDFCommands.ExportToPowerpoint.Execute(null, PDFApplication.MainWindow);
                }
                break;
            case ExtraAction.ConvertFromOfficeDocuments:
                CreateFromOfficeDocument();
                break;
            case ExtraAction.ShowOrganizePages:
                messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.OrganizePages);
                break;
            case ExtraAction.Flatten:
                if (PDFCommands.Flatten.CanExecute(null, PDFApplication.MainWindow))
                    PDFCommands.Flatten.Execute(PDfExtraTab.Home, PDFApplication.MainWindow);
                break;
            case ExtraAction.ReadMode:
                if (PDFCommands.StartReadMode.CanExecute(null, PDFApplication.MainWindow))
                    PDFCommands.StartReadMode.Execute("home_screen", PDFApplication.MainWindow);
                break;
            case ExtraAction.RecognizeText:
                // Here the same "home_screen" parameter is used for the check, the retry and the
                // execution.
                if (PDFCommands.RecognizeText.CanExecute("home_screen", PDFApplication.MainWindow))
                {
                    PDFCommands.RecognizeText.Execute("home_screen", PDFApplication.MainWindow);
                }
                else if (PDFApplication.ActivePdfDocumentViewModel?.Document?.IsSigned == true)
                {
                    ShowSignedMessage("NoPermissionsToPerformThisTask");
                }
                else
                {
                    // CanExecute is checked again after the password is accepted, so recognition
                    // still doesn't start if the command stays disabled.
                    if (TrySetPassword() && PDFCommands.RecognizeText.CanExecute("home_screen", PDFApplication.MainWindow))
                        PDFCommands.RecognizeText.Execute("home_screen", PDFApplication.MainWindow);
                }
                break;
            case ExtraAction.TranslatePDF:
                // Runs only when allowed. On failure no warning or password prompt is offered.
                if (PDFCommands.TranslatePDF.CanExecute(null, PDFApplication.MainWindow))
                    PDFCommands.TranslatePDF.Execute(null, PDFApplication.MainWindow);
                break;
            case ExtraAction.None:
                break;
            default:
                throw new NotSupportedException($"The feaure \"{feature}\" is not supported");
        }
    }

    /// <summary>
    /// Shows a modal OK warning whose text is the localized string for messageKey, titled with the
    /// localized application name. Every caller in Execute passes the key explicitly.
    /// </summary>
    private void ShowSignedMessage(string messageKey = "NoPermissionsToPerformThisTask")
    {
        GaldeTix.Show(LocalizersRegistry.Localize(messageKey),
            LocalizersRegistry.Localize("PdfApplicationName"),
            GaldeTixButton.OK,
            GaldeTixImage.Warning);
    }

    /// <summary>
    /// Returns true only when a password was accepted. Each pass re-reads the active document and
    /// prompts with a label built from its file name. It then tries the entered password, and a
    /// wrong one shows a warning and loops back to the prompt. The loop ends with false when no
    /// document is active or the dialog isn't confirmed, meaning ShowDialog returns false or null.
    /// </summary>
    private bool TrySetPassword()
    {
        bool password_set = false;
        while (true)
        {
            if (PDFApplication.ActivePdfDocumentViewModel == null)
                break;

            string filename = PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FileName;

            var passwordBetaDialog = new PasswordBetaDialog() { PasswordLabel = PDFCommon.Utils.Utils.CreateOwnerPasswordDescription(filename) };
            if (passwordBetaDialog.ShowDialog() != true)
                break;

            // The == true comparison turns a missing document into false, which leads to the
            // wrong-password warning and another prompt.
            password_set = PDFApplication.ActivePdfDocumentViewModel?.Document?.SetPassword(passwordBetaDialog.UserPassword) == true;

            if (password_set)
            {
                // Once the password is accepted, the restrictions info banderol is removed before
                // leaving the loop.
                PDFApplication.WindowViewModel.BanderolsViewModel.RemoveBanderol<RestrictionsInfoBanderolViewModel>();
                break;
            }

            GaldeTix.Show(LocalizersRegistry.Localize("RemoveProtectionDialog_WrongPassword"),
                LocalizersRegistry.Localize("RemoveProtectionDialog_Title"),
                GaldeTixButton.OK,
                GaldeTixImage.Warning);
        }

        return password_set;
    }

    /// <summary>
    /// With a document already open, the clipboard file is created through
    /// MiraLor.InstanceRunner.Runner and the file menu is left alone. With none open, a progress
    /// dialog runs, and the menu closes only when the result is a successful
    /// CreateFileFromImageResult.
    /// </summary>
    private void CreateFromClipboaard()
    {
        if (PDFApplication.WindowViewModel.HasDocument)
        {
            MiraLor.InstanceRunner.Runner.CreateNewFileFromClipboard();
            return;
        }

        PdfEditorDialogService dialogService = new();
        dialogService.ShowCreateFileFromClipboardProgressDialog(null, (IDialogResult? ir) =>
        {
            if (ir is CreateFileFromImageResult result && result.IsSuccesful)
            {
                fileMenu?.Close();
            }
        });
    }

    private void CreateBlankDocument()
    {
        PdfEditorDialogService dialogService = new();
        // The callback runs after the page-size dialog closes and does nothing unless the result
        // is a successful SelectPageSizeResult.
        dialogService.ShowSelectBlankPageSizeDialog(null, async sr =>
        {
            if (sr is SelectPageSizeResult result && result.IsSuccessful)
            {
                // With a document open, the blank file is created through the instance runner
                // using the chosen width and height. Otherwise the main window creates it, and the
                // file menu closes only when that awaited call returns true.
                if (PDFApplication.WindowViewModel.HasDocument)
                {
                    MiraLor.InstanceRunner.Runner.CreateNewFileWithBlankPage(result.Width, result.Height);
                }
                else
                {
                    if (await PDFApplication.MainWindow.CreateWithBlankPage(result.Width, result.Height))
                    {
                        fileMenu?.Close();
                    }
                }
            }
        });
    }

    /// <summary>
    /// async void, so callers can't await it. Exceptions from the awaited generic conversion reach
    /// the catch blocks below. Nothing happens if the file selector returns no path.
    /// </summary>
    private async void CreateFromOfficeDocument()
    {
        OpenFileSelector dialog = new(PDFApplication.App.LastUsedDocumentStore);
        // The localized string is used as the file-type filter of the open dialog.
        string filter = LocalizersRegistry.Localize("CreatePdfSupportedExtensions");

        if (dialog.TryGetFileName(filter, out string sourceFilePath))
        {
            try
            {
                var dialogService = new PdfEditorDialogService();
                // Path.GetTempPath() plus a new GUID and .pdf gives each conversion its own target
                // file, so repeated conversions don't overwrite one another.
                var targetFilePath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.pdf");

                // process special cases for conversion to pdf
                if (Path.GetExtension(sourceFilePath).Equals(".txt", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The extension match ignores case, so .TXT also takes this path. A settings
                    // dialog asks for font name, size and encoding first, and cancelling it ends
                    // the flow.
                    dialogService.ShowConvertFromTxtSettingsDialog(x =>
                    {
                        if (x is ConvertFromTxtSettingsResult settingsResult)
                        {
                            if (!settingsResult.IsCancelled)
                            {
                                var parameters = new ConvertFromTxtDialogParameters(sourceFilePath, targetFilePath,
                                    settingsResult.FontName, settingsResult.FontSize, settingsResult.Encoding);
                                // The conversion dialog gets the chosen settings. Its result is
                                // handled with shouldShowError false, so a failed text conversion
                                // shows no error message.
                                dialogService.ShowConvertFromTxtDialog(parameters, dialogResult =>
                                {
                                    HandleConvertResult(sourceFilePath, dialogResult, false);
                                });
                            }
                        }
                    });
                    // Returns right after starting the dialogs, so the generic conversion below
                    // never runs for text files.
                    return;
                }

                // Every other extension goes through the generic convert dialog. It is awaited so
                // its exceptions land in the catch blocks.
                IDialogResult result = await dialogService.ShowConvertDialog(new ConvertDialogParameters(sourceFilePath, targetFilePath));

                HandleConvertResult(sourceFilePath, result, true);
            }
            catch (OperationCanceledException) { }
            catch (Exception)
            {
                // Any exception other than cancellation shows a generic conversion error.
                // OperationCanceledException is swallowed silently.
                GaldeTix.Show(LocalizersRegistry.Localize("DocumentConversionError"),
                                   LocalizersRegistry.Localize("ErrorTitle"),
                                   GaldeTixButton.OK,
                                   GaldeTixImage.Error);
            }
        }
    }

    /// <summary>
    /// Success is judged only by a non-empty ConvertedFilePath on a ConvertDialogResult. Any other
    /// result type counts as failure.
    /// </summary>
    private void HandleConvertResult(string sourceFilePath, IDialogResult dialogResult, bool shouldShowError)
    {
        string? result = (dialogResult as ConvertDialogResult)?.ConvertedFilePath;

        if (!string.IsNullOrEmpty(result))
        {
            // The converted temporary file is opened together with the original source path, then
            // the file menu is closed.
            PDFApplication.MainWindow.OpenTemporaryFile(result, sourceFilePath);
            fileMenu?.Close();
        }
        else if (shouldShowError)
        {
            // The localized message is formatted with just the source file name, e.g.
            // C:\Docs\report.docx gives report.docx.
            MSWindow.ShowErrorMessage(string.Format(LocalizersRegistry.Localize("CreateFromOfficeDocumentsErrorMessage"), Path.GetFileName(sourceFilePath)));
        }
    }

    private void CreateFromImage()
    {
        // The task returned by Provide(false) is not awaited. Forget is given an ILogger resolved
        // from CommonServiceLocator.
        new CombineFilesProvider().Provide(false).Forget(CommonServiceLocator.ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.ILogger>());
    }
}
