/*
 * Declares the mail core's enumerations: activity kinds and their severity, application and
 * account connection states, command execution priority, mail providers, offline reasons, remote
 * connection status and a yes/no/cancel user choice. Activity and ActivityType attach a
 * System.ComponentModel.Description string to each member, which can be read at run time; the
 * others are plain values, some with explicit numbers. Enums without explicit numbers count from
 * zero in declared order, so moving or inserting a member changes the value of every member after
 * it.
 */
namespace OfficeSuite.Mail.Core.Enums
{
    /// <summary>
    /// Each Description is OSM_Activity_ followed by the member's own name; the 21 members run from
    /// FlagsAddFailed at 0 to AccountOffline at 20.
    /// </summary>
    public enum Activity
    {
        [System.ComponentModel.Description("OSM_Activity_FlagsAddFailed")]
        FlagsAddFailed,

        [System.ComponentModel.Description("OSM_Activity_FlagsRemoveFailed")]
        FlagsRemoveFailed,

        [System.ComponentModel.Description("OSM_Activity_FolderCreateOperationFailed")]
        FolderCreateOperationFailed,

        [System.ComponentModel.Description("OSM_Activity_FolderDeleteOperationFailed")]
        FolderDeleteOperationFailed,

        [System.ComponentModel.Description("OSM_Activity_FolderFetchStatusFailed")]
        FolderFetchStatusFailed,

        [System.ComponentModel.Description("OSM_Activity_FolderMoveOperationFailed")]
        FolderMoveOperationFailed,

        [System.ComponentModel.Description("OSM_Activity_FolderOpenFailed")]
        FolderOpenFailed,

        [System.ComponentModel.Description("OSM_Activity_FolderRenameOperationFailed")]
        FolderRenameOperationFailed,

        [System.ComponentModel.Description("OSM_Activity_CommandException")]
        CommandException,

        [System.ComponentModel.Description("OSM_Activity_ConnectionAuthenticated")]
        ConnectionAuthenticated,

        [System.ComponentModel.Description("OSM_Activity_ConnectionAuthenticationFailed")]
        ConnectionAuthenticationFailed,

        [System.ComponentModel.Description("OSM_Activity_ConnectionDisconnected")]
        ConnectionDisconnected,

        [System.ComponentModel.Description("OSM_Activity_MessageAppendFailed")]
        MessageAppendFailed,

        [System.ComponentModel.Description("OSM_Activity_MessageCopyOperationFailed")]
        MessageCopyOperationFailed,

        [System.ComponentModel.Description("OSM_Activity_MessageExpungeFailed")]
        MessageExpungeFailed,

        [System.ComponentModel.Description("OSM_Activity_MessageMoveOperationFailed")]
        MessageMoveOperationFailed,

        [System.ComponentModel.Description("OSM_Activity_MessageSendFailed")]
        MessageSendFailed,

        [System.ComponentModel.Description("OSM_Activity_OperationFailedBecauseOfNetworkError")]
        OperationFailedBecauseOfNetworkError,

        [System.ComponentModel.Description("OSM_Activity_RemoteFolderAlreadyExists")]
        RemoteFolderAlreadyExists,

        [System.ComponentModel.Description("OSM_Activity_RemoteFolderNotFound")]
        RemoteFolderNotFound,

        [System.ComponentModel.Description("OSM_Activity_AccountOffline")]
        AccountOffline,
    }

    /// <summary>
    /// These Descriptions are the member names themselves rather than prefixed keys; None is 0 and
    /// so is the default value.
    /// </summary>
    public enum ActivityType
    {
        [System.ComponentModel.Description("None")]
        None,

        [System.ComponentModel.Description("Info")]
        Info,

        [System.ComponentModel.Description("Warning")]
        Warning,

        [System.ComponentModel.Description("Error")]
        Error
    }

    public enum ApplicationState
    {
        Offline,
        Online
    }

    /// <summary>
    /// Values run Background 0, Foreground 1, UnsolicitedMessageTask 2, Immediate 3, so any numeric
    /// comparison of priorities depends on this order.
    /// </summary>
    public enum ExecutionPriority
    {
        Background,
        Foreground,
        UnsolicitedMessageTask,
        Immediate
    }

    /// <summary>
    /// Explicit numbers keep each state's value fixed even if members are reordered, and None at 0
    /// is what an unset field holds.
    /// </summary>
    public enum MailAccountState
	{
		None = 0,
		Idle = 1,
		SyncingFolders = 2,
		SyncingMessages = 3,
		AuthenticationFailed = 4,
		Disconnected = 5,
		Offline = 6,
		Connecting = 7
	}

	public enum MailProvider
	{
		None = 0,
		Exchange = 1,
		Outlook = 2,
		Gmail = 3,
		Yahoo = 4,
		Icloud = 5,
		Other = 6
	}

	/// <summary>
	/// None comes first, so default(OfflineReason) means no reason.
	/// </summary>
	public enum OfflineReason
	{
		None,
		NotPremiumUser,
		UserRequested,
		InvalidCertificate,
		AuthenticationFailed
	}

	public enum RemoteConnectionStatus
    {
        None,
	    Authenticated,
	    Connected,
	    Disconnected
    }

    /// <summary>
    /// Yes is 0, so an unset UserDecision reads as Yes rather than Cancel.
    /// </summary>
    public enum UserDecision
    {
        Yes,
        No,
        Cancel
    }
}
