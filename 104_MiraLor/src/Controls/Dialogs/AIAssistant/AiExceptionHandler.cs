/*
 * Awaits AI tasks and turns any exception into a logged error plus a message shown over the main
 * window, instead of letting it propagate. Each wrapper runs onSuccess after the task completes,
 * or onError after any exception; the generic version returns default on failure.
 */
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.Wpf.ResourceResolution;
using OfficeSuite.AIAssistant;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.AIAssistant;

public static class AiExceptionHandler
{
    public static async Task WithAiExceptionHandling(this Task task, Action onSuccess = null, Action onError = null)
    {
        try
        {
            await task;
            // onSuccess runs inside the try, so an exception it throws is handled like a task
            // failure and is followed by onError.
            onSuccess?.Invoke();
        }
        catch (Exception exception)
        {
            HandleException(exception);
            onError?.Invoke();
        }
    }

    public static async Task<T> WithAiExceptionHandling<T>(this Task<T> task, Action onSuccess = null, Action onError = null)
    {
        try
        {
            var result = await task;
            onSuccess?.Invoke();
            return result;
        }
        catch (Exception exception)
        {
            HandleException(exception);
            onError?.Invoke();
        }

        return default;
    }

    private static void HandleException(Exception exception)
    {
        switch (exception)
        {
            // The rate-limit case must come before the general ParaphraseException case, which
            // would otherwise match first.
            case ParaphraseException pe when pe.ErrorType == ParaphraseErrorType.RateExceeded:
                OnParaphraseError(SharedStrings.AIParaphraseView_RateExceeded_Error, pe.Message);
                break;
            case ParaphraseException pe:
                OnParaphraseError(SharedStrings.AIParaphraseView_Error, pe.Message);
                break;
            case HttpRequestException http:
                OnParaphraseError(SharedStrings.AIParaphraseView_Http_Error, http.Message);
                break;
            // Cancellation is silent: it produces no log entry and no message.
            case OperationCanceledException:
                break;
            // Matches any remaining non-null exception.
            case { } generic:
                OnParaphraseError(SharedStrings.AIParaphraseView_Error, generic.Message);
                break;
        }
    }

    private static void OnParaphraseError(string message, string errorMessage)
    {
        // The raw exception message goes to the log, while the user sees only the localized text.
        Log.WriteError("AIParaphrase", errorMessage);

        GaldeTix.Show(RenriNia.Current.MainWindow, message, InternationalStrings.AIAssistant_DialogTitle, DpiAwareImageTools.LoadImage("AIAssistant", "png"),
            GaldeTixButton.Close, GaldeTixImage.Hand);
    }
}
