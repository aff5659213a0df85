/*
 * Manages public link sharing for a cloud file or folder. The current link state comes either from
 * the dialog parameters or from a file-details request. SelectedAccess is the single switch: each
 * assignment through its setter, including those from GetShareableLink, StopSharing and Retry,
 * calls the server to share with that access or to turn sharing off, then updates Text, IsShared
 * and HasError. Already-known state is loaded through ChangeSelectedAccessInternally, which skips
 * the server call. The busy flags gate the copy, email and retry commands, and the link in Text
 * can be copied to the clipboard with retries or handed to the share service.
 */
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Utils;
using PDF.Controls;
using MiraLor.DialogServices;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using Polly;
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class ShareFileViewModel : DialogAware
    {
        protected readonly ILogger logger;
        /// <summary>
        /// Invoked on every SendLink call instead of once at construction.
        /// </summary>
        private readonly Func<QuareFen.Windows.IDataShareService> dataShareService;
        private readonly MiraLor.DialogServices.IMessageBoxDialogService dialogService;
        private readonly IFiles files;
        /// <summary>
        /// Access applied by GetShareableLinkCommand when sharing is switched on.
        /// </summary>
        private readonly ShareAccess defaultAccess = ShareAccess.Read;

        /// <summary>
        /// account, key and token are the request arguments for every file API call; they are
        /// filled by OnDialogOpened or one of the LoadSharedData overloads and must be set before
        /// any share call.
        /// </summary>
        private string account;
        private string key;
        private string token;

        private bool isShared;
        /// <summary>
        /// Document name passed as the title to the share service in SendLink.
        /// </summary>
        private string name;
        private string userName;

        private bool isDirectory;

        private string text;
        /// <summary>
        /// StartSharingUnderway covers share calls made by ChangeAccess; StopSharingUnderway is
        /// raised while LoadSharedData fetches file details.
        /// </summary>
        private bool startSharingUnderway;
        private bool stopSharingUnderway;

        private bool shareableLinkCopiedToClipboard;
        private bool hasError;
        private ShareAccess selectedAccess;

        /// <summary>
        /// A plain field, not a notified property, so CopyLinkToClipboardCommand is not
        /// re-evaluated when it changes; the early return in CopyLinkToClipboard is what blocks
        /// overlapping copies.
        /// </summary>
        private bool isCopyingToClipboard;

        public ShareFileViewModel(
            MiraLor.DialogServices.IMessageBoxDialogService dialogService,
            IFiles files,
            ILogger logger,
            Func<QuareFen.Windows.IDataShareService> dataShareService)
        {
            this.dialogService = dialogService;
            this.files = files;
            this.logger = logger;
            this.dataShareService = dataShareService;

            GetShareableLinkCommand = new DelegateCommand(GetShareableLink);
            StopSharingCommand = new DelegateCommand(StopSharing);
            // ObservesProperty raises CanExecuteChanged whenever one of the listed properties
            // notifies, so the command is enabled only while a link exists and no share or load
            // call is running.
            CopyLinkToClipboardCommand = new DelegateCommand(CopyLinkToClipboard, CanExecuteCopyLink)
                .ObservesProperty(() => IsShared)
                .ObservesProperty(() => StartSharingUnderway)
                .ObservesProperty(() => StopSharingUnderway);
            CloseCommand = new DelegateCommand(Close);
            // Forget starts SendLink without awaiting it; SendLink catches and reports its own
            // exceptions.
            SendEmailCommand = new DelegateCommand(() => SendLink().Forget(logger), CanExecuteSendEmail)
                .ObservesProperty(() => StartSharingUnderway)
                .ObservesProperty(() => StopSharingUnderway)
                .ObservesProperty(() => IsShared);
            // Retry is allowed whenever no share or load call is running, whether or not HasError
            // is set.
            RetryCommand = new DelegateCommand(Retry, CanExecuteRetry)
                .ObservesProperty(() => StartSharingUnderway)
                .ObservesProperty(() => StopSharingUnderway);

            // None is not offered in this list; StopSharing sets it directly.
            AccessTypes = new System.Collections.ObjectModel.Collection<ShareAccess> { ShareAccess.Write, ShareAccess.Read };
        }

        #region Commands

        public ICommand GetShareableLinkCommand { get; }

        public ICommand StopSharingCommand { get; }

        public ICommand CopyLinkToClipboardCommand { get; }

        public ICommand CloseCommand { get; }

        public ICommand SendEmailCommand { get; }

        public ICommand RetryCommand { get; }
        #endregion

        #region Properties

        public bool IsShared
        {
            get
            {
                return isShared;
            }
            private set
            {
                SetProperty(ref isShared, value);
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                SetProperty(ref text, value);
            }
        }

        public bool StartSharingUnderway
        {
            get
            {
                return startSharingUnderway;
            }
            private set
            {
                SetProperty(ref startSharingUnderway, value);
            }
        }

        public bool StopSharingUnderway
        {
            get
            {
                return stopSharingUnderway;
            }
            private set
            {
                SetProperty(ref stopSharingUnderway, value);
            }
        }

        public bool ShareableLinkCopiedToClipboard
        {
            get
            {
                return shareableLinkCopiedToClipboard;
            }
            private set
            {
                SetProperty(ref shareableLinkCopiedToClipboard, value);
            }
        }

        public bool HasError
        {
            get
            {
                return hasError;
            }
            private set
            {
                SetProperty(ref hasError, value);
            }
        }

        public IEnumerable AccessTypes { get; }

        public ShareAccess SelectedAccess
        {
            get
            {
                return selectedAccess;
            }
            set
            {
                // Every assignment through this setter calls the server via ChangeAccess, even
                // when the value is unchanged.
                SetProperty(ref selectedAccess, value);
                ChangeAccess(value);
            }
        }

        public bool IsDirectory
        {
            get => isDirectory;
            private set => SetProperty(ref isDirectory, value);
        }
        #endregion

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is MiraLor.DialogServices.Parameters.ShareFileParameters shareFileParams)
            {
                account = shareFileParams.Account;
                key = shareFileParams.Key;
                token = shareFileParams.Token;
                name = shareFileParams.DocumentName;
                userName = shareFileParams.UserName;
                IsDirectory = shareFileParams.IsDirectory;

                // A non-blank ShareLink means the item is already shared: the link is shown and
                // its access is mapped from the server string, with no server call.
                if (!string.IsNullOrWhiteSpace(shareFileParams.ShareLink))
                {
                    Text = shareFileParams.ShareLink;
                    IsShared = true;
                    var access = ShareAccessFactory.FromBrivoViaString(shareFileParams.PublicAccess);
                    ChangeSelectedAccessInternally(access);
                }
                else
                {
                    // Sharing is shown as off and None is selected, again without a server call.
                    Text = SharedStrings.LinkSharingIsOff;
                    IsShared = false;
                    ChangeSelectedAccessInternally(ShareAccess.None);
                }
            }
        }

        /// <summary>
        /// Only stores the identifiers and shows sharing as off; it does not ask the server and
        /// leaves SelectedAccess as it was.
        /// </summary>
        protected void LoadSharedData(string account, string token, string key, string name, string userName)
        {
            this.account = account;
            this.token = token;
            this.key = key;
            this.userName = userName;
            this.name = name;

            Text = SharedStrings.LinkSharingIsOff;
            IsShared = false;
        }

        protected async Task LoadSharedData(string account, string token, FileId fileId)
        {
            this.account = account;
            this.token = token;
            this.key = fileId.Key;

            // StopSharingUnderway keeps the copy, email and retry commands disabled during the
            // fetch; finally clears it even if the fetch throws, in which case the exception
            // reaches the caller and nothing below runs.
            StopSharingUnderway = true;
            FileDetails fileDetails;
            try
            {
                fileDetails = await files.FileDetails(account, token, fileId.Account, fileId.Key, default).ConfigureAwait(true);
            }
            finally
            {
                StopSharingUnderway = false;
            }

            // Here name and userName come from the server's file details rather than from the
            // caller.
            userName = fileDetails.OwnerProfile.Name;
            name = fileDetails.Name;

            if (fileDetails.PubliclyShared)
            {
                Text = fileDetails.ShareInformation.PublicShareLink;
                var access = ShareAccessFactory.FromBrivoViaString(fileDetails.PublicAccess);
                ChangeSelectedAccessInternally(access);
                IsShared = true;
            }
            else
            {
                // Unlike OnDialogOpened, this branch leaves SelectedAccess unchanged.
                Text = SharedStrings.LinkSharingIsOff;
                IsShared = false;
            }
        }

        protected async Task SendLink()
        {
            try
            {
                // new Uri(Text) throws unless Text is an absolute URI; that failure is handled by
                // the same catch, which logs it and shows the generic error.
                await dataShareService().ShareUriAsync(new Uri(Text), name).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                logger.LogError("Error sending mail", ex);
                dialogService.ShowGenericError();
            }
        }

        protected virtual void Close()
        {
            RaiseRequestClose(null);
        }

        /// <summary>
        /// Assigning through the public setter starts a share call with Read access.
        /// </summary>
        private void GetShareableLink() => SelectedAccess = defaultAccess;

        /// <summary>
        /// async void, so every failure must be caught here. The same Share call serves both
        /// branches: None turns sharing off, and any other value returns the link to display.
        /// </summary>
        private async void ChangeAccess(ShareAccess? shareAccess)
        {
            StartSharingUnderway = true;

            HasError = false;

            try
            {
                if (shareAccess == ShareAccess.None)
                {
                    // When turning sharing off, the server's return value is ignored and the
                    // placeholder text is shown.
                    await Share(shareAccess!.Value).ConfigureAwait(true);
                    IsShared = false;
                    Text = SharedStrings.LinkSharingIsOff;
                }
                else
                {
                    var result = await Share(shareAccess!.Value).ConfigureAwait(true);
                    Text = result;
                    IsShared = true;
                }
            }
            catch (Exception ex)
            {
                // On failure the view shows sharing as unavailable with HasError set, while
                // SelectedAccess keeps the requested value, which Retry sends again.
                Text = SharedStrings.LinkSharingIsNotAvailable;
                IsShared = false;
                HasError = true;
                logger.LogError("File share failed:", ex);
            }
            finally
            {
                StartSharingUnderway = false;
            }
        }

        private async Task<string> Share(ShareAccess access)
        {
            // The stored account is used both as the caller and as the FileId owner account.
            var fileId = new FileId
            {
                Account = account,
                Key = key
            };

            var result = await files.SharePubliclyWithAccess(account, token, fileId, access, default).ConfigureAwait(true);
            return result;
        }

        private async void CopyLinkToClipboard()
        {
            if (isCopyingToClipboard)
            {
                return;
            }

            isCopyingToClipboard = true;

            try
            {
                // Polly retries up to three times, 200 ms apart, after the first attempt, so
                // SetText is tried at most four times before the catch below runs.
                await Policy.Handle<Exception>()
                    .WaitAndRetryAsync(3, retryAttempt =>
                    {
                        return TimeSpan.FromMilliseconds(200);
                    })
                    .ExecuteAsync(cancellationToken => 
                    {
                        ClipboardSafe.SetText(Text);
                        return Task.CompletedTask;
                    }, default, true)
                    .ConfigureAwait(true);

                // Set true here and reset to false in finally, so each successful copy raises two
                // change notifications.
                ShareableLinkCopiedToClipboard = true;
            }
            catch (Exception ex)
            {
                logger.LogError("Error copying to clipboard", ex);
                dialogService.ShowGenericError();
            }
            finally
            {
                isCopyingToClipboard = false;
                // Cleared on every outcome so the next copy can start and the flag returns to
                // false.
                ShareableLinkCopiedToClipboard = false;
            }
        }

        /// <summary>
        /// Assigning None through the setter makes ChangeAccess turn sharing off on the server.
        /// </summary>
        private void StopSharing() => SelectedAccess = ShareAccess.None;

        private bool CanExecuteCopyLink() => IsShared && !StartSharingUnderway && !StopSharingUnderway && !isCopyingToClipboard;

        private bool CanExecuteSendEmail() => IsShared && !StartSharingUnderway && !StopSharingUnderway;

        private bool CanExecuteRetry() => !StartSharingUnderway && !StopSharingUnderway;

        /// <summary>
        /// Resends the last requested access, even if that request failed.
        /// </summary>
        private void Retry() => ChangeAccess(selectedAccess);

        /// <summary>
        /// Updates the field and notifies the view without the setter's server call, for state that
        /// already matches the server.
        /// </summary>
        private void ChangeSelectedAccessInternally(ShareAccess access)
        {
            selectedAccess = access;
            RaisePropertyChanged(nameof(SelectedAccess));
        }
    }
}
