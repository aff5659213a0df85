/*
 * Drives the two scanner workflows, inserting scanned pages into the open PDF and creating a PDF
 * from a scan, as chains of callback dialogs that share one ScannersManager, one
 * PdfEditorDialogService and a localized title. Import and Create each ask for a scanner and stop
 * if text recognition is chosen but the locked-feature dialog is declined. They then loop:
 * connect, let the user pick items, run a progress dialog through ShowImport or ShowCreate, and
 * ask whether to scan more. The continueScanning flag goes by value into those helpers and comes
 * back through their return values, and text recognition runs through RecognizeTextIfSelected once
 * that flag turns false.
 */
using QuareFen.Logging;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using MiraLor.LockedFeatures;
using WIA;

namespace PDFEditorApp.WIAScanners;

public static class Scan
{
    /// <summary>
    /// Inserts scanned pages at a position the user picks. Every dialog reports through a callback,
    /// and the scan loop runs inside the position dialog's callback, so nothing is scanned unless
    /// both the scanner and position dialogs return a positive result.
    /// </summary>
    public static void Import(string triggeredBy)
    {
        var manager = new ScannersManager();
        var dlgSrvc = new PdfEditorDialogService();
        var dialogsTitle = OfficeSuite.Localization.LocalizersRegistry.Localize("InsertScanndPageTitle");
        // Passed to each dialog parameter object and overwritten by each ShowImport call; the
        // do-while below repeats only while it stays true.
        bool continueScanning = false;
        dlgSrvc.ShowSelectScannerDialog(new ScanningDialogsParameters(manager, dialogsTitle, continueScanning, triggeredBy), sr =>
        {
            if (sr is SelectScannerResult scannerResult && scannerResult.HasSelection)
            {
                if (!CheckLockedFeatureIfRecognizeTextSelected(scannerResult))
                    return;

                dlgSrvc.ShowSelectPositionDialog(
                    new ScanningDialogsParameters(manager, dialogsTitle, continueScanning),
                    pr =>
                    {
                        if (pr is SelectPositionResult positionResult && positionResult.Confirmed)
                        {
                            // Collects the first and last page index of each batch for text
                            // recognition; e.g. inserting 4 pages at index 3 adds 3 and 6, while a
                            // single page adds only 3.
                            var scannedPageIndexes = new List<int>();
                            do
                            {
                                try
                                {
                                    // Connect reuses the cached device while the scanner is still
                                    // connected, and opens a fresh connection after ShowImport has
                                    // disconnected it.
                                    var device = scannerResult.SelectedScanner.Connect();
                                    var items = manager.ShowSelectItems(device);
                                    // A null selection ends the loop without scanning.
                                    if (items != null)
                                    {
                                        int pagesCount;
                                        continueScanning = ShowImport(dlgSrvc, manager, positionResult.Index, scannerResult,
                                            dialogsTitle, continueScanning, out pagesCount);

                                        scannedPageIndexes.Add(positionResult.Index);
                                        if (pagesCount > 1)
                                            scannedPageIndexes.Add(positionResult.Index + pagesCount - 1);

                                        // Acts only once continueScanning is false, so recognition
                                        // runs one time over the accumulated indexes after the
                                        // final pass, not after every batch.
                                        RecognizeTextIfSelected(continueScanning, scannerResult, scannedPageIndexes);
                                    }
                                    else
                                    {
                                        continueScanning = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.WriteRelease(nameof(Scan), $"Scan failed with ex: {ex}");
                                    // Clearing the flag before showing the error makes the loop
                                    // exit after this pass, whichever step threw.
                                    continueScanning = false;
                                    ((MiraLor.DialogServices.CommonDialogService)dlgSrvc).ShowMessageBox(OfficeSuite.Localization.LocalizersRegistry.Localize("ScanErrorMessage"),
                                        OfficeSuite.Localization.LocalizersRegistry.Localize("ErrorTitle"),
                                        MiraLor.GaldeTixButton.OK, MiraLor.GaldeTixImage.Error);
                                }
                            } while (continueScanning);
                        }
                    });
            }
        });
    }

    /// <summary>
    /// Returns false only when the locked-feature dialog was actually displayed and the user chose
    /// not to continue; when recognition is off or the dialog is not shown, scanning proceeds.
    /// </summary>
    private static bool CheckLockedFeatureIfRecognizeTextSelected(SelectScannerResult scannerResult)
    {
        if (scannerResult.ShouldRecognizeText)
        {
            LockedFeatureDialogResult featureLockResult =
                MiraLor.EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(
                    "Recognize Text");

            if (featureLockResult.IsDisplayed && !featureLockResult.Continue)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Creates a document from a scan. The first successful pass goes through ShowCreate; once it
    /// reports a new file, later passes switch to ShowImport and insert at the running index.
    /// </summary>
    public static void Create(string triggeredBy)
    {
        var manager = new ScannersManager();
        var dlgSrvc = new PdfEditorDialogService();
        var dialogsTitle = OfficeSuite.Localization.LocalizersRegistry.Localize("CreateScanndPageTitle");
        bool continueScanning = false;
        dlgSrvc.ShowSelectScannerDialog(new ScanningDialogsParameters(manager, dialogsTitle, continueScanning, triggeredBy),
            sr =>
            {
                if (sr is SelectScannerResult scannerResult && scannerResult.HasSelection)
                {
                    if (!CheckLockedFeatureIfRecognizeTextSelected(scannerResult))
                        return;

                    // Insert position for later passes; it advances by one per pass regardless of
                    // page count, e.g. 0 on the first pass and 1 on the second.
                    int index = 0;
                    bool shouldOpenNewPdfInstance = false;
                    // Read once before the loop; when a document is already open the loop runs a
                    // single pass, and ShowCreate skips the finish dialog so continueScanning
                    // stays false.
                    bool currentDocumentExists = ((MiraLor.ViewModels.OfficeWindowViewModel)PDFCommon.PDFApplication.WindowViewModel).HasDocument;
                    do
                    {
                        try
                        {
                            var device = scannerResult.SelectedScanner.Connect();
                            var items = manager.ShowSelectItems(device);
                            if (items != null)
                            {
                                if (shouldOpenNewPdfInstance)
                                {
                                    int pagesCount;
                                    continueScanning = ShowImport(dlgSrvc, manager, index, scannerResult, dialogsTitle,
                                        continueScanning, out pagesCount);

                                    // No page indexes are tracked on this path, so null is passed
                                    // and the null-conditional Sort in RecognizeTextIfSelected is
                                    // skipped.
                                    RecognizeTextIfSelected(continueScanning, scannerResult, scannedPageIndexes: null);
                                }
                                else
                                {
                                    (shouldOpenNewPdfInstance, continueScanning) = ShowCreate(dlgSrvc, manager, index, scannerResult,
                                        dialogsTitle, currentDocumentExists);
                                    
                                    // Recognition here is skipped when a document was already
                                    // open; ShowCreate's progress dialog parameters carry the
                                    // recognition choice and languages in either case.
                                    if (!currentDocumentExists)
                                        RecognizeTextIfSelected(continueScanning, scannerResult, scannedPageIndexes: null);
                                }
                            }
                            else
                            {
                                continueScanning = false;
                            }

                            index++;
                        }
                        catch (Exception ex)
                        {
                            Log.WriteRelease(nameof(Scan), $"Scan failed with ex: {ex}");
                            continueScanning = false;
                            ((MiraLor.DialogServices.CommonDialogService)dlgSrvc).ShowMessageBox(OfficeSuite.Localization.LocalizersRegistry.Localize("ScanErrorMessage"),
                                OfficeSuite.Localization.LocalizersRegistry.Localize("ErrorTitle"),
                                MiraLor.GaldeTixButton.OK, MiraLor.GaldeTixImage.Error);
                            // After the error box, the CreateFileFromScanner command is executed
                            // against the main window.
                            PDFCommon.PDFCommands.CreateFileFromScanner.Execute(null, PDFCommon.PDFApplication.MainWindow);
                        }
                    } while (continueScanning && !currentDocumentExists);
                }
            });
    }

    /// <summary>
    /// Runs the import progress dialog and, after a successful scan, the finish dialog that asks
    /// whether to scan again. pagesCount and the return value are read right after the dialog call,
    /// so they carry the callbacks' changes only when those callbacks have run by then; otherwise
    /// they come back as 0 and the passed-in flag.
    /// </summary>
    private static bool ShowImport(PdfEditorDialogService dlgSrvc, ScannersManager manager, int insertAt, 
        SelectScannerResult scannerResult, string dialogsTitle, bool continueScanning, out int pagesCount)
    {
        int scannedCount = 0;
        dlgSrvc.ShowImportProgressDialog(new ScanningProgressDialogParameters(manager, insertAt, scannerResult.SelectedScanner.DeviceID, 
            scannerResult.SelectedScanner.ItemProperties, scannerResult.SelectedScanner.DeviceProperties, dialogsTitle),
            result =>
            {
                if (result is ScanningProgressResult progressResult)
                {
                    if (progressResult.Result == ScanningResult.Scanned)
                    {
                        // Stays 0 on failure or cancellation, so the caller then records only the
                        // insert index.
                        scannedCount = progressResult.PagesCount;
                        dlgSrvc.ShowFinishScanningDialog(new ScanningDialogsParameters(manager, dialogsTitle, continueScanning),
                            fr =>
                            {
                                if (fr is FinishScanningResult finishScanningResult)
                                {
                                    continueScanning = finishScanningResult.ContinueScanning;
                                }
                            });
                    }
                    else if (progressResult.Result == ScanningResult.Failed)
                    {
                        continueScanning = false;
                        // Unlike cancellation below, a failure also executes the InsertFromScanner
                        // command after disconnecting.
                        scannerResult.SelectedScanner.Disconnect();
                        PDFCommon.PDFCommands.InsertFromScanner.Execute(null, PDFCommon.PDFApplication.MainWindow);
                    }
                    else if (progressResult.Result == ScanningResult.Cancelled)
                    {
                        continueScanning = false;
                        scannerResult.SelectedScanner.Disconnect();
                    }
                }
            });
        pagesCount = scannedCount;
        return continueScanning;
    }

    /// <summary>
    /// Runs the create progress dialog with the recognition choice and languages. The last
    /// parameter receives the caller's currentDocumentExists; when it is true the finish dialog is
    /// skipped and continueScanning stays false. IsNewFileCreated becomes true only on a Scanned
    /// result.
    /// </summary>
    private static (bool IsNewFileCreated, bool continueScanning) ShowCreate(PdfEditorDialogService dlgSrvc, ScannersManager manager, int insertAt, 
        SelectScannerResult scannerResult, string dialogsTitle, bool shouldOpenNewPdfInstance)
    {
        bool isNewFileCreated = false;
        bool continueScanning = false;
        dlgSrvc.ShowCreateProgressDialog(new ScanningProgressDialogParameters(manager, insertAt, scannerResult.SelectedScanner.DeviceID,
            scannerResult.SelectedScanner.ItemProperties, scannerResult.SelectedScanner.DeviceProperties, dialogsTitle,
            scannerResult.ShouldRecognizeText, scannerResult.SelectedOcrLanguages),
            result =>
            {
                if (result is ScanningProgressResult progressResult)
                {
                    if (progressResult.Result == ScanningResult.Scanned)
                    {
                        isNewFileCreated = true;
                        if (!shouldOpenNewPdfInstance)
                        {
                            dlgSrvc.ShowFinishScanningDialog(new ScanningDialogsParameters(manager, dialogsTitle, continueScanning),
                                fr =>
                                {
                                    if (fr is FinishScanningResult finishScanningResult)
                                    {
                                        continueScanning = finishScanningResult.ContinueScanning;
                                    }
                                });
                        }
                    }
                    else if (progressResult.Result == ScanningResult.Failed)
                    {
                        // Both failure and cancellation disconnect the scanner and then execute
                        // CreateFileFromScanner.
                        continueScanning = false;
                        scannerResult.SelectedScanner.Disconnect();
                        PDFCommon.PDFCommands.CreateFileFromScanner.Execute(null, PDFCommon.PDFApplication.MainWindow);
                    }
                    else if (progressResult.Result == ScanningResult.Cancelled)
                    {
                        continueScanning = false;
                        scannerResult.SelectedScanner.Disconnect();
                        PDFCommon.PDFCommands.CreateFileFromScanner.Execute(null, PDFCommon.PDFApplication.MainWindow);
                    }
                }
            });
        return (isNewFileCreated, continueScanning);
    }

    /// <summary>
    /// Runs recognition on the active document only after the last pass, when it was selected and
    /// the active view model is a PdfExtraDocumentViewModel; any index list is sorted in place
    /// first, e.g. [3, 6, 0] becomes [0, 3, 6].
    /// </summary>
    private static void RecognizeTextIfSelected(bool continueScanning, SelectScannerResult scannerResult, List<int> scannedPageIndexes)
    {
        if (!continueScanning && 
            scannerResult.ShouldRecognizeText && 
            PDFCommon.PDFApplication.ActivePdfDocumentViewModel is PdfExtraDocumentViewModel viewModel)
        {
            scannedPageIndexes?.Sort();
            viewModel.RecognizeText(scannerResult.SelectedOcrLanguages, scannedPageIndexes);
        }
    }
}
