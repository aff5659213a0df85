/*
 * Static entry points that open each of the app's notification and question dialogs with fixed
 * sample data. Each method builds a new DialogService from the shared Container. Localized strings
 * that have placeholders are filled with the test alias and root path. Container starts as null,
 * so the host must assign it before any method runs. The move-progress dialog gets a move function
 * that only waits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Framework.Wpf.DialogService;
using OfficeSuite.Localization;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Dialogs.DialogParameters;
using Unity;

namespace SynchronizerApp.AutomationTesting
{
    [TestDialogsProvider]
    public static class TelreZoTestDialogsProvider
    {
        private const string TestUserAlias = "test@test.com";
        private const string TestRootPath = @"c:\test\TelreZo";

        /// <summary>
        /// Each Show method passes this to DialogService, which resolves view models from it.
        /// </summary>
        public static IUnityContainer Container { get; set; } = null!;

        public static void ShowSyncFolderCorruptedMessage()
        {
            var dialogService = new DialogService(Container);
            dialogService.ShowInfoNotification(LocalizersRegistry.Localize("OSS_SyncFolderCorruptedMessage"), LocalizersRegistry.Localize("OSS_SyncFolderCorruptedTitle"));
        }

        public static void ShowGenericErrorMessage()
        {
            var dialogService = new DialogService(Container);
            dialogService.ShowErrorNotification(LocalizersRegistry.Localize("OSM_GenericErrorMessage"), LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
        }

        public static void ShowSyncFolderOpenFailedMessage()
        {
            var dialogService = new DialogService(Container);
            // The localized format is filled with the test root path only.
            var message = string.Format(LocalizersRegistry.Localize("OSS_SyncFolderOpenFailed"), TestRootPath);
            dialogService.ShowErrorNotification(message, LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
        }

        public static void ShowMoveProgressDialog()
        {
            var dialogService = new DialogService(Container);
            var parameters = new MoveRootFolderDialogParameters(ExecuteMoveFunc);
            // The closed callback ignores the dialog result.
            dialogService.ShowMoveProgressWindow(parameters, _ => { });
        }

        public static void ShowMissingRootFolderDialog()
        {
            var dialogService = new DialogService(Container);
            // The localized format gets the alias first and the root path second.
            var message = string.Format(LocalizersRegistry.Localize("OSS_MissingRootFolderQuestion"), TestUserAlias, TestRootPath);
            dialogService.AskProblemWithRootFolderQuestion(message);
        }

        public static void ShowNoAccessToRootFolderDialog()
        {
            var dialogService = new DialogService(Container);
            var message = string.Format(LocalizersRegistry.Localize("OSS_NoAccessToRootFolderQuestion"), TestRootPath);
            dialogService.AskProblemWithRootFolderQuestion(message);
        }

        private static async Task ExecuteMoveFunc(CancellationToken arg)
        {
            // Waits ten seconds; cancelling the token makes Delay throw TaskCanceledException,
            // which ends the simulated move early.
            await Task.Delay(10000, arg);
        }
    }
}
