/*
 * Runs document translation from the UI and reports the outcome in a message box.
 * LoadLanguagesOrShowError asks the view model to load its supported languages. If the view model
 * still reports them as not initialized, it logs an error and may show one. TranslateWithDialog
 * wraps a new operation view model in a modal progress dialog, opens any translated file in the
 * window and logs any error. It then uses ShowMessageAfterTranslate to report the result and
 * starts itself again when the user picks Retry. ShowMessageAfterTranslate picks a message, icon
 * and button set from an exception or its absence, and returns whether Retry was chosen.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Logging;
using OfficeSuite.DependencyInjection;

namespace MiraLor.Dialogs.Utils
{
    public static class TranslateUtils
    {
        /// <summary>
        /// Success is judged by vm.LanguagesInitialized, not by whether the call threw. An
        /// exception raised while the flag ends up set is dropped without a trace. A clean return
        /// that leaves the flag unset gets a synthetic exception, so the log and the message still
        /// have something to report.
        /// </summary>
        public static async Task LoadLanguagesOrShowError(MiraLor.ViewModels.Translation.DocumentTranslationViewModel vm, System.Windows.Window window)
        {
            Exception exception = null;

            try
            {
                // CancellationToken.None means nothing here cancels the load. Any exception it
                // throws, cancellation included, is caught below and kept only for reporting.
                await vm.InitializeSupportedLanguages(System.Threading.CancellationToken.None);
            }
            catch (Exception e)
            {
                exception = e;
            }

            if (!vm.LanguagesInitialized)
            {
                if (exception is null)
                {
                    exception = new Exception("The translation service returned no supported languages.");
                }

                Log.WriteError("Translation", $"Loading the supported languages failed: {exception}");

                // A window that is not visible gets only the log entry. canRetry is false, so the
                // box offers OK alone. An OperationCanceledException shows no box, because
                // ShowMessageAfterTranslate returns early for it.
                if (window.IsVisible)
                {
                    ShowMessageAfterTranslate(exception, window, false);
                }
                return;
            }
        }

        /// <summary>
        /// A null destFileInfo opens the result as a temporary file, and a non-null one opens it
        /// from the local path. Each Retry calls this method again with the same arguments and a
        /// fresh operation view model, so the outer call ends only after every retry has finished.
        /// </summary>
        public static async Task TranslateWithDialog(MiraLor.ViewModels.Translation.DocumentTranslationViewModel vm, QuareFen.BrivoVia.IUserProvider userProvider,
            System.Windows.Window window, System.IO.FileInfo destFileInfo = null, MiraLor.ViewModels.Translation.TranslationOperationType translationOperationType = MiraLor.ViewModels.Translation.TranslationOperationType.Translate)
        {
            var operationVM = new MiraLor.ViewModels.DocumentTranslateOperationViewModel(vm, userProvider, destFileInfo, translationOperationType);
            // ShowDialog blocks until the progress dialog closes, so IsCanceled, TranslationResult
            // and TranslationError are read only after the operation is over.
            new ProgressDialog(operationVM).ShowDialog();
            // A user cancel ends here with no log entry and no message.
            if (operationVM.IsCanceled)
            {
                return;
            }
            var result = operationVM.TranslationResult;
            // The translated file is opened even when TranslationError is also set, so the file
            // appears before the error box does.
            if (result?.TranslatedFile != null)
            {
                var msWindow = window as MSWindow;
                if (destFileInfo == null)
                {
                    await msWindow.OpenTemporaryFile(result.TranslatedFile.FullName, result.TranslatedFileName);
                }
                else
                {
                    // A cancelled local open is ignored so that the logging and the message below
                    // still run.
                    try
                    {
                        await msWindow.OpenOrRecoverLocalFile(result.TranslatedFile.FullName);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }
            if (operationVM.TranslationError != null)
            {
                Log.WriteError("Translation", operationVM.TranslationError.ToString());
            }
            // A plain Translate always shows a box, which is the success text when there is no
            // error. Other operation types show a box only when there is an error.
            if (translationOperationType == MiraLor.ViewModels.Translation.TranslationOperationType.Translate || operationVM.TranslationError != null)
            {
                if (ShowMessageAfterTranslate(operationVM.TranslationError, window, canRetry: true))
                {
                    await TranslateWithDialog(vm, userProvider, window, destFileInfo, translationOperationType);
                }
            }
        }

        /// <summary>
        /// The defaults are the asterisk icon with an OK button. Protected, too-large, fair-usage
        /// and out-of-tokens errors keep OK even when canRetry is true, so only transient and
        /// unclassified failures offer Retry. Example: a transient error with canRetry false gets
        /// the exclamation icon but only OK, so the method returns false.
        /// </summary>
        public static bool ShowMessageAfterTranslate(Exception exception, System.Windows.Window window, bool canRetry = false)
        {
            string message;
            var msgBoxImage = GaldeTixImage.Asterisk;
            var msgBoxButton = GaldeTixButton.OK;
            // This type is tested before the cancellation and transient checks below, so its
            // Reason and then its ServerError decide the text. The Hand icon set here is replaced
            // only in its transient branch.
            if (exception is OfficeSuite.Translation.TranslationErrorException translationException)
            {
                msgBoxImage = GaldeTixImage.Hand;
                if (translationException.Reason == OfficeSuite.Translation.TranslationErrorReason.DocumentIsProtected
                    || translationException.Reason == OfficeSuite.Translation.TranslationErrorReason.DocumentAccessIsDenied)
                {
                    message = QuareFen.Localization.Resources.SharedStrings.TranslationView_TranslateErrorFileIsProtected;
                }
                else if (translationException.Reason == OfficeSuite.Translation.TranslationErrorReason.FileSizeTooLargeError
                    || translationException.Reason == OfficeSuite.Translation.TranslationErrorReason.DocumentExceedsTheFileSizeLimit)
                {
                    message = QuareFen.Localization.Resources.SharedStrings.TranslationView_TranslateErrorFileTooLarge;
                }
                else if (OfficeSuite.Translation.TranslationFailure.IsTransient(translationException))
                {
                    message = "<Bold>" + QuareFen.Localization.Resources.SharedStrings.DocumentTranslationHttpError + "</Bold>\n"
                        + QuareFen.Localization.Resources.SharedStrings.DocumentTranslationHttpErrorDesc;
                    msgBoxImage = GaldeTixImage.Exclamation;
                    msgBoxButton = GaldeTixButton.RetryClose;
                }
                else if (translationException.ServerError == OfficeSuite.BrivoVia.Data.Translation.TranslationError.FairUsageQuotaExceeded)
                {
                    message = QuareFen.Localization.Resources.SharedStrings.DocumentTranslationFairUsageQuotaExceededError;
                }
                else if (translationException.ServerError == OfficeSuite.BrivoVia.Data.Translation.TranslationError.OutOfTokens)
                {
                    message = QuareFen.Localization.Resources.SharedStrings.DraraTor_AIParaphraseView_OutOfTokens_Error;
                }
                else
                {
                    message = QuareFen.Localization.Resources.SharedStrings.DocumentTranslationError;
                    if (AppConfiguration.ShowDebugCommands && exception != null)
                    {
                        // HtmlEncode escapes characters such as < and > in the exception text,
                        // which keeps them apart from the <Bold> markup used in other messages
                        // here. The details are added only when debug commands are switched on.
                        message += "\n" + System.Web.HttpUtility.HtmlEncode(exception.ToString());
                    }
                    msgBoxButton = GaldeTixButton.RetryClose;
                }
            }
            else if (exception is OperationCanceledException)
            {
                // A cancellation shows no box and counts as no retry.
                return false;
            }
            else if (OfficeSuite.Translation.TranslationFailure.IsTransient(exception))
            {
                message = "<Bold>" + QuareFen.Localization.Resources.SharedStrings.DocumentTranslationHttpError + "</Bold>\n"
                    + QuareFen.Localization.Resources.SharedStrings.DocumentTranslationHttpErrorDesc;
                msgBoxImage = GaldeTixImage.Exclamation;
                msgBoxButton = GaldeTixButton.RetryClose;
            }
            else if (exception != null)
            {
                message = QuareFen.Localization.Resources.SharedStrings.DocumentTranslationError;
                if (AppConfiguration.ShowDebugCommands && exception != null)
                {
                    message += "\n" + System.Web.HttpUtility.HtmlEncode(exception.ToString());
                }
                msgBoxImage = GaldeTixImage.Hand;
                msgBoxButton = GaldeTixButton.RetryClose;
            }
            else
            {
                // A null exception means success, shown with the default asterisk icon and OK
                // button.
                message = QuareFen.Localization.Resources.SharedStrings.TranslationView_TranslateSuccess;
            }
            if (canRetry == false)
            {
                msgBoxButton = GaldeTixButton.OK;
            }
            // Returns true only when the box returns Retry, which a box showing only OK cannot
            // produce.
            return GaldeTix.Show(window, message, QuareFen.Localization.Resources.SharedStrings.TranslationView_Translate, msgBoxButton, msgBoxImage) == GaldeTixResult.Retry;
        }
    }
}
