/*
 * Backs a preferences dialog. When the dialog opens, account and folder details are copied from
 * the dialog parameters, and the current auto-start registration is read into
 * StartOnSystemStartup. The commands bound to the view do one of three things: publish request
 * events for other components to handle, open the sync root in its associated application, or
 * close the dialog. Sign-out and upgrade close it with a PreferencesDialogResult whose two flags
 * tell the caller which was chosen. OK and Cancel close it with null, and OK first writes the
 * auto-start checkbox back through IAutoStart.
 */
using Prism.Commands;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Dialogs.DialogResults;
using SynchronizerApp.Messages;
using SynchronizerApp.SystemRegistry;
using Synchronizer.Common.Events;
using System.Windows.Input;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Localization;
using System;

namespace SynchronizerApp.ViewModels
{
    public class PreferencesWindowViewModel : DialogAware
    {
        private readonly IAutoStart autoStart;
        private readonly ILogger logger;
        private readonly IDialogService dialogService;
        private readonly IEventPublisher eventPublisher;
        private readonly IAnalytics analytics;
        private readonly AsyncProcessStarter processStarter;

        /// <summary>
        /// Holds the checkbox state only; it is seeded on open and pushed to the system only in
        /// Confirm.
        /// </summary>
        private bool startOnSystemStartup;
        private string rootPath;

        public PreferencesWindowViewModel(IAutoStart autoStart, IDialogService dialogService, IEventPublisher eventPublisher,
            ILogger logger, IAnalytics analytics, AsyncProcessStarter processStarter)
        {
            this.autoStart = autoStart;
            this.dialogService = dialogService;
            this.eventPublisher = eventPublisher;
            this.logger = logger;
            this.analytics = analytics;
            this.processStarter = processStarter;

            ManageAccountCommand = new DelegateCommand(ManageAccount);
            SignOutCommand = new DelegateCommand(SignOut);
            OKCommand = new DelegateCommand(Confirm);
            CancelCommand = new DelegateCommand(Cancel);
            ChangeSyncFolderCommand = new DelegateCommand(ChangeSyncFolder, CanExecuteChangeSyncFolder);
            UpgradeCommand = new DelegateCommand(Upgrade);

            OpenRootPath = new DelegateCommand(OpenRootFolder);
        }

        public bool StartOnSystemStartup
        {
            get => startOnSystemStartup;
            set => SetProperty(ref startOnSystemStartup, value);
        }

        public string RootPath
        {
            get => rootPath;
            // SetProperty raises a change notification, unlike the auto-properties below; this
            // matters because RootPath is also replaced after opening, when
            // MoveRootFolderFinishedEvent arrives.
            private set => SetProperty(ref rootPath, value);
        }

        public string ProfilePictureUrl { get; private set; }

        public CloudSpace CloudSpace { get; private set; }

        public LoginType LoginType { get; private set; }

        public string UserName { get; private set; }

        public string Alias { get; private set; }

        public bool IsPremium { get; private set; }

        public bool IsViewMode { get; private set; }

        public bool IsConfigured { get; private set; }

        /// <summary>
        /// True only after configured parameters supplied a non-null CloudSpace.
        /// </summary>
        public bool CloudSpaceLoaded => CloudSpace != null;

        public ICommand ManageAccountCommand { get; }

        public ICommand SignOutCommand { get; }

        public ICommand OKCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand ChangeSyncFolderCommand { get; }

        public ICommand UpgradeCommand { get; }

        public ICommand OpenRootPath { get; }

        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            // A parameter object of any other type matches no case, leaving IsConfigured false and
            // the account properties at their defaults.
            switch (parameters)
            {
                case ConfiguredPreferencesDialogParameters configuredParameters:
                    ProfilePictureUrl = configuredParameters.ProfilePictureUrl;
                    CloudSpace = configuredParameters.CloudSpace;
                    LoginType = configuredParameters.LoginType;
                    UserName = configuredParameters.UserName;
                    Alias = configuredParameters.Alias;
                    IsPremium = configuredParameters.IsPremium;
                    IsViewMode = configuredParameters.IsViewMode;
                    RootPath = configuredParameters.RootPath;
                    IsConfigured = true;

                    // Keeps RootPath current after a move started by ChangeSyncFolder; a new
                    // subscription is added each time configured parameters arrive.
                    eventPublisher.GetEvent<MoveRootFolderFinishedEvent>().Subscribe(e => RootPath = e.NewPath);
                    break;
                case NotConfiguredPreferencesDialogParameters _:
                    IsConfigured = false;
                    break;
            }

            ((DelegateCommand)ChangeSyncFolderCommand).RaiseCanExecuteChanged();

            // A failed read is only logged, so StartOnSystemStartup keeps its previous value
            // (false on a fresh instance) and the dialog still opens.
            try
            {
                StartOnSystemStartup = await autoStart.IsAppRegisteredToAutoStart();
            }
            catch (Exception ex)
            {
                logger.LogError("Auto-start registration cannot be read", ex);
            }
        }

        private void ManageAccount()
        {
            eventPublisher.Publish(new ManageAccountRequestedEvent());

            analytics.TrackDriveManageAccount();
        }

        private void SignOut()
        {
            // The flag pair (true, false) marks sign-out; Upgrade passes (false, true), so the
            // caller can tell the two apart.
            var dialogResult = new PreferencesDialogResult(true, false);
            RaiseRequestClose(dialogResult);

            analytics.TrackDriveLogOut();
        }

        private void Cancel()
        {
            // A null result closes the dialog with neither flag set, the same as OK.
            RaiseRequestClose(null);
        }

        private bool CanExecuteChangeSyncFolder()
        {
            // Evaluated when the command is created and when it is re-queried. IsConfigured is set
            // later, in OnDialogOpened, which then raises CanExecuteChanged.
            return IsConfigured;
        }

        /// <summary>
        /// This is async void, so every exception is caught here, and the dialog is still closed
        /// after a failed update.
        /// </summary>
        private async void Confirm()
        {
            try
            {
                var registryValue = StartOnSystemStartup;
                var isTaskScheduler = await autoStart.IsAppRegisteredToAutoStart();

                // Only a mismatch causes a write. A checked box with no registration registers the
                // app. An unchecked box with a registration unregisters it and records analytics
                // with IsConfigured. Equal values write nothing.
                if (registryValue != isTaskScheduler)
                {
                    if (StartOnSystemStartup)
                        await autoStart.RegisterAppToAutoStart();
                    else
                    {
                        await autoStart.UnregisterAppFromAutoStart();
                        analytics.TrackDriveStopStartingOnSystemStartup(IsConfigured);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Registry cannot be updated", ex);
            }

            // Reached whether or not the update succeeded, so a failure shows only in the log.
            RaiseRequestClose(null);
        }

        private void ChangeSyncFolder()
        {
            // The move happens elsewhere; the new path comes back through the
            // MoveRootFolderFinishedEvent subscription made on open.
            eventPublisher.Publish(new MoveRootFolderRequestedEvent());
        }

        private void Upgrade()
        {
            var dialogResult = new PreferencesDialogResult(false, true);
            RaiseRequestClose(dialogResult);
        }

        private async void OpenRootFolder()
        {
            try
            {
                await processStarter.OpenFileUsingAssociatedApplication(RootPath);
            }
            catch (Exception ex)
            {
                // On failure the user sees a localized error notification, and the exception is
                // logged.
                dialogService.ShowErrorNotification(LocalizersRegistry.Localize("OSS_ViewInFileExplorerFailedMessage"),
                    LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                logger.LogError("View in file explorer!", ex);
            }

            // Placed after the try/catch, so every attempt is tracked whether or not opening
            // succeeded.
            analytics.TrackDriveViewInFileExplorer();
        }
    }
}
