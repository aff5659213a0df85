/*
 * Runs one scan in the background while an indeterminate progress dialog is shown, then passes the
 * scanned images to ExecuteAction, which derived view models override to use them. OnDialogOpened
 * copies the scanner manager, device ID, properties, insert position and text-recognition choices
 * from the parameters and starts ScanAndDoAsync. A dialog opened with other parameters never
 * scans. Cancel asks for confirmation, and askingUserForCancel keeps the background scan from
 * acting on its result or closing the dialog while that question is open; Cancel then finishes the
 * work itself. Errors are logged, shown in a message box and close the dialog with a Failed
 * result.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Logging;
using MiraLor;
using MiraLor.Controls.Dialogs;
using MiraLor.DialogServices;
using MiraLor.Localization;
using MiraLor.ViewModels;
using NAPS2.Wia;
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDFCommon;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.TagManager;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels;
using PDFEditorApp.WIAScanners.Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace PDFEditorApp.WIAScanners
{
    public class ScanningProgressViewModel : IndeterminateProgressViewModel
    {
        /// <summary>
        /// Target page index taken from the dialog parameters and kept for ExecuteAction overrides.
        /// </summary>
        protected int insertAt;
        protected ScannersManager manager;

        private string deviceID;
        private WIA.Properties modifiedItemProperties;
        private WIA.Properties modifiedDeviceProperties;

        /// <summary>
        /// Token source for a single scan; Cancel signals it after the user confirms, and the same
        /// token goes to Task.Run and to the manager's Scan.
        /// </summary>
        private readonly CancellationTokenSource tokenSource = new CancellationTokenSource();
        private CancellationToken cancellationToken;
        private PdfEditorDialogService dialogService;
        private bool scanFailed = false;
        /// <summary>
        /// True while Cancel's confirmation box is open; during that time ScanAndDoAsync leaves
        /// acting on the result or closing to Cancel.
        /// </summary>
        private bool askingUserForCancel = false;
        private bool canExecuteCancel = false;
        /// <summary>
        /// Set when the scan returns, so Cancel can still run ExecuteAction if the scan finished
        /// while the user was being asked.
        /// </summary>
        private List<Image> images;

        /// <summary>
        /// shows if the user requested text recognition in his scan job
        /// </summary>
        protected bool shouldRecognizeText = false;
        protected IEnumerable<string> languages;

        public ScanningProgressViewModel() : base()
        {
            this.cancellationToken = tokenSource.Token;
            this.dialogService = new PdfEditorDialogService();
            this.Title = LocalizersRegistry.Localize("InsertScanndPageTitle");
            // Cancel is enabled from the start; derived classes can switch it off through
            // RaiseCanExecuteCancel.
            RaiseCanExecuteCancel(true);
        }

        /// <summary>
        /// Declared async void, so every exception is caught here rather than passed to a caller;
        /// the scan itself runs on a thread-pool thread, and the code after the await resumes on
        /// the calling context.
        /// </summary>
        private async void ScanAndDoAsync()
        {
            try
            {
                scanFailed = false;
                Text = LocalizersRegistry.Localize("ScanningData");
                // Passing the token to Task.Run only prevents the task from starting if
                // cancellation came first; a scan that is already running depends on the manager
                // observing the token.
                images = await Task.Run(() => { return ScannImages(deviceID, modifiedItemProperties, modifiedDeviceProperties, cancellationToken); }, cancellationToken);
                if (!askingUserForCancel)
                {
                    ExecuteAction(images);
                }
            }
            catch (System.OperationCanceledException)
            {
            }
            catch (NAPS2.Wia.WiaException ex)
            {
                // After a confirmed cancel, errors from the interrupted scan are dropped without a
                // message or close, because Cancel has already closed the dialog with Cancelled.
                if (!cancellationToken.IsCancellationRequested)
                {
                    string msgDisplay = LocalizersRegistry.Localize("ScanErrorMessage");
                    uint hResult;
                    // The error code is formatted as hexadecimal text and that text is parsed as a
                    // decimal uint for comparison with the literals below; when the text contains
                    // hex letters the parse fails and the localized generic message is kept, as it
                    // is for any code not listed.
                    if (uint.TryParse(ex.ErrorCode.ToString("X"), out hResult))
                    {
                        // The scanner is busy or isn't ready
                        if (hResult == 80210006u)
                        {
                            msgDisplay = "The scanner is busy or isn't ready";
                        }
                        // Paper is jammed in the scanner's document feeder. Remove the jammed page and try again.
                        else if (hResult == 80210002u)
                        {
                            msgDisplay = "Paper is jammed in the scanner's document feeder.";
                        }
                        // There are no documents in the document feeder. Put the document for scanning in the feeder and try again.
                        else if (hResult == 80210003u)
                        {
                            msgDisplay = "There are no documents in the document feeder.";
                        }
                        // The scanning process has been canceled.
                        else if (hResult == 80210064u)
                        {
                            msgDisplay = "The scanning process has been cancelled.";
                        }
                        // The device is offline. Make sure the device is powered on and connected to the PC.
                        else if (hResult == 80210005u)
                        {
                            msgDisplay = "The device is offline. Make sure the device is powered on and connected to the PC.";
                        }
                        // An unknown error has occurred with the WIA device.
                        else if (hResult == 80210001u)
                        {
                            msgDisplay = "An unknown error has occurred with the WIA device.";
                        }
                    }
                    string TAG = nameof(ScanningProgressViewModel);
                    Log.WriteError(TAG, $"Scan failed with COM ex: {ex}");
                    scanFailed = true;
                    dialogService.ShowMessageBox(msgDisplay, LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
                    // While the user is still deciding about cancelling, closing is left to
                    // Cancel, which checks scanFailed after a No answer.
                    if (!askingUserForCancel)
                    {
                        RaiseRequestClose(new ScanningProgressResult(ScanningResult.Failed));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure gets only the generic localized message, with the same cancel
                // and close rules as the WIA case.
                if (!cancellationToken.IsCancellationRequested)
                {
                    scanFailed = true;
                    string TAG = nameof(ScanningProgressViewModel);
                    Log.WriteError(TAG, $"Scan failed with ex: {ex}");
                    dialogService.ShowMessageBox(LocalizersRegistry.Localize("ScanErrorMessage"), LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
                    if (!askingUserForCancel)
                    {
                        RaiseRequestClose(new ScanningProgressResult(ScanningResult.Failed));
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the background thread and returns whatever list manager.Scan returns; the empty
        /// list created first is replaced.
        /// </summary>
        private List<System.Drawing.Image> ScannImages(string deviceId, WIA.IProperties modifiedItemProperties, WIA.IProperties modifiedDeviceProperties, CancellationToken cancellationToken)
        {
            List<System.Drawing.Image> imagesFromScan = new List<System.Drawing.Image>();

            imagesFromScan = manager.Scan(deviceId, modifiedItemProperties, modifiedDeviceProperties, cancellationToken);
            return imagesFromScan;
        }

        /// <summary>
        /// Empty here; it is called on the calling context with the scanned images, either from
        /// ScanAndDoAsync or from Cancel after the user declines to cancel.
        /// </summary>
        protected virtual void ExecuteAction(List<System.Drawing.Image> images)
        {
        }

        /// <summary>
        /// Converts one scanned image to a WPF bitmap and hands it to the importer with skew and
        /// layout detection both on and the DPI reported by the manager, returning the importer's
        /// task for the caller to await.
        /// </summary>
        protected Task Import(PDFCommon.Utils.ImageImporter importer, System.Drawing.Image image, int insertAt, PagedDocument document, int currentPage)
        {
            bool autoDetectSkewedPage = true;
            bool autoDetectPageLayout = true;
            BitmapImage bitmapImage = DrawingImageToBitmapImage(image);

            return importer.Import(bitmapImage,
                document, currentPage,
                insertAt, autoDetectSkewedPage,
                autoDetectPageLayout, manager.HorizontalDpi,
                manager.VerticalDpi);
        }

        private BitmapImage DrawingImageToBitmapImage(System.Drawing.Image drawingImage)
        {
            BitmapImage bitmapImage = new BitmapImage();

            using (MemoryStream memory = new MemoryStream())
            {
                // The image is written as BMP into memory so that WPF can decode it from a stream.
                drawingImage.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Seek(0, SeekOrigin.Begin);

                bitmapImage.BeginInit();
                // OnLoad makes EndInit decode the whole stream at once, so the bitmap stays usable
                // after the using block disposes the memory stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
            }

            return bitmapImage;
        }

        /// <summary>
        /// Stores the flag that CanExecuteCancel returns and raises CanExecuteChanged on the base
        /// cancel command so bound controls query it again.
        /// </summary>
        protected void RaiseCanExecuteCancel(bool canExecute)
        {
            canExecuteCancel = canExecute;
            cancelCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// a handler method called to initialize dialog model
        /// </summary>
        /// <param name="parameters">the parameters used by intialization</param>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Anything other than ScanningProgressDialogParameters, including null, gives null
            // here, and the dialog then opens without scanning.
            ScanningProgressDialogParameters scanningProgressDialogParameters 
                = parameters as ScanningProgressDialogParameters;

            if (scanningProgressDialogParameters != null)
            {
                manager = scanningProgressDialogParameters.Manager;
                insertAt = scanningProgressDialogParameters.InsertAt;
                deviceID = scanningProgressDialogParameters.DeviceID;
                modifiedItemProperties = scanningProgressDialogParameters.ItemProperties;
                modifiedDeviceProperties = scanningProgressDialogParameters.DeviceProperties;
                Title = scanningProgressDialogParameters.Title;
                shouldRecognizeText = scanningProgressDialogParameters.ShouldRecognizeText;
                languages = scanningProgressDialogParameters.RecognizeTextLanguages;
                // Started last, after every field it reads has been copied; it is not awaited, so
                // OnDialogOpened returns while the scan runs.
                ScanAndDoAsync();
            }
        }

        protected override void Cancel()
        {
            // Set before the blocking message box, so a scan that ends while the box is open
            // leaves its handling to this method.
            askingUserForCancel = true;
            if (dialogService.ShowMessageBox(LocalizersRegistry.Localize("ConfirmImportCancellationMessage"), 
                LocalizersRegistry.Localize("GeneralDialog_Cancel"), GaldeTixButton.YesNo, GaldeTixImage.Warning) 
                == GaldeTixResult.Yes)
            {
                // Signals the token and closes at once with Cancelled, without waiting for the
                // scan task to stop.
                tokenSource.Cancel();
                RaiseRequestClose(new ScanningProgressResult(ScanningResult.Cancelled));
                return;
            }
            else
            {
                // The scan finished while the question was open; its images are processed now,
                // because ScanAndDoAsync skipped ExecuteAction.
                if (images != null)
                {
                    ExecuteAction(images);
                    return;
                }

                // A failure during the question was shown but did not close the dialog; it closes
                // now with Failed.
                if (scanFailed)
                {
                    RaiseRequestClose(new ScanningProgressResult(ScanningResult.Failed));
                }
            }
            // Reached when no images have arrived; clearing the flag lets a scan that is still
            // running act on its result and close normally.
            askingUserForCancel = false;
        }

        protected override bool CanExecuteCancel()
        {
            return canExecuteCancel;
        }      
    }
}
