using System;

namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// The analytics events that the apps send through the container; the Analytics class sends them.
    /// </summary>
    public interface IAnalytics
    {
        void TrackAllMonetizationDialogButtonClick(string dialog, string clickedBy, TimeSpan timeAfterDisplayed, bool isTrialAvailable);

        void TrackAllMonetizationDialogView(string dialog, string clickedBy, bool isTrialAvailable);

        void TrackDriveCopyLink();

        void TrackDriveDirectoryChangeClicked();

        void TrackDriveDirectoryChanged();

        void TrackDriveDownloadPreviousVersionClicked();

        void TrackDriveExit(bool loggedIn);

        void TrackDriveFinishSetup();

        void TrackDriveLogOut();

        void TrackDriveManageAccount();

        void TrackDriveMorePubNub();

        void TrackDriveOpenFile();

        void TrackDriveOpenFileExplorer();

        void TrackDriveOpenFolderClicked();

        void TrackDriveOpenLastVersionClicked();

        void TrackDriveOpenNewDocument();

        void TrackDriveOpenNewPresentation();

        void TrackDriveOpenNewSpreadsheet();

        void TrackDriveOpenOptions();

        void TrackDriveOpenVersionHistoryClicked();

        void TrackDriveOpenWeb();

        void TrackDriveRestorePreviousVersionClicked();

        void TrackDriveSetupFailed(string errorMessage);

        void TrackDriveStartSetup(bool loggedIn);

        void TrackDriveStopStartingOnSystemStartup(bool loggedIn);

        void TrackDriveSwitchAccount();

        void TrackDriveSyncAutomaticallyPaused(string errorMessage);

        void TrackDriveSyncManuallyPaused(string clickedBy);

        void TrackDriveSyncManuallyStarted(string clickedBy);

        void TrackDriveUpgradeClicked(string clickedBy);

        void TrackDriveViewInFileExplorer();

        void TrackDriveViewInWeb();

        void TrackEndSession(bool loggedIn);

        void TrackGoPremiumDialogExplicitClose(TimeSpan timeAfterDisplay);

        void TrackKeepAliveSession(string numDays);

        void TrackManageAccount(bool loggedIn);

        void TrackMandatoryLoginCreateAccountCreate(string label);

        void TrackMandatoryLoginSignInSignIn(string label);

        void TrackPDFReaderDirectlyOpened(bool isLoggedIn);

        void TrackPDFReaderEditPDFButtonClicked(bool isLoggedIn);
    }
}
