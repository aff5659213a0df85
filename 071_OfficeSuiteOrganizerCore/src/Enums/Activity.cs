using System.ComponentModel;

namespace OfficeSuite.Organizer.Core.Enums
{
    /// <summary>
    /// Describes an activity that occurs while working with the account.
    /// </summary>
    public enum Activity
    {
        #region Operation Exceptions

        /// <summary>
        /// Describes a FlagsAddException.
        /// </summary>
        [Description("OSM_Activity_FlagsAddFailed")]
        FlagsAddFailed,

        /// <summary>
        /// Describes a FlagsRemoveException.
        /// </summary>
        [Description("OSM_Activity_FlagsRemoveFailed")]
        FlagsRemoveFailed,

        /// <summary>
        /// Describes a FolderCreateOperationException.
        /// </summary>
        [Description("OSM_Activity_FolderCreateOperationFailed")]
        FolderCreateOperationFailed,

        /// <summary>
        /// Describes a FolderDeleteOperationException.
        /// </summary>
        [Description("OSM_Activity_FolderDeleteOperationFailed")]
        FolderDeleteOperationFailed,

        /// <summary>
        /// Describes a FolderFetchStatusException.
        /// </summary>
        [Description("OSM_Activity_FolderFetchStatusFailed")]
        FolderFetchStatusFailed,

        /// <summary>
        /// Describes a FolderMoveOperationException.
        /// </summary>
        [Description("OSM_Activity_FolderMoveOperationFailed")]
        FolderMoveOperationFailed,

        /// <summary>
        /// Describes a FolderOpenException.
        /// </summary>
        [Description("OSM_Activity_FolderOpenFailed")]
        FolderOpenFailed,

        /// <summary>
        /// Describes a FolderRenameOperationException.
        /// </summary>
        [Description("OSM_Activity_FolderRenameOperationFailed")]
        FolderRenameOperationFailed,

        /// <summary>
        /// Describes a CommandException.
        /// </summary>
        [Description("OSM_Activity_CommandException")]
        CommandException,

        /// <summary>
        /// Describes a ConnectionAuthenticatedException.
        /// </summary>
        [Description("OSM_Activity_ConnectionAuthenticated")]
        ConnectionAuthenticated,

        /// <summary>
        /// Describes a ConnectionAuthenticationException.
        /// </summary>
        [Description("OSM_Activity_ConnectionAuthenticationFailed")]
        ConnectionAuthenticationFailed,

        /// <summary>
        /// Describes a ConnectionDisconnectedException.
        /// </summary>
        [Description("OSM_Activity_ConnectionDisconnected")]
        ConnectionDisconnected,

        /// <summary>
        /// Describes a MessageAppendException.
        /// </summary>
        [Description("OSM_Activity_MessageAppendFailed")]
        MessageAppendFailed,

        /// <summary>
        /// Describes a MessageCopyOperationException.
        /// </summary>
        [Description("OSM_Activity_MessageCopyOperationFailed")]
        MessageCopyOperationFailed,

        /// <summary>
        /// Describes a MessageExpungeException.
        /// </summary>
        [Description("OSM_Activity_MessageExpungeFailed")]
        MessageExpungeFailed,

        /// <summary>
        /// Describes a MessageMoveOperationException.
        /// </summary>
        [Description("OSM_Activity_MessageMoveOperationFailed")]
        MessageMoveOperationFailed,

        /// <summary>
        /// Describes a MessageSendException.
        /// </summary>
        [Description("OSM_Activity_MessageSendFailed")]
        MessageSendFailed,

        /// <summary>
        /// Describes a NetworkOperationFailureException.
        /// </summary>
        [Description("OSM_Activity_OperationFailedBecauseOfNetworkError")]
        OperationFailedBecauseOfNetworkError,

        /// <summary>
        /// Describes a RemoteFolderAlreadyExistsException.
        /// </summary>
        [Description("OSM_Activity_RemoteFolderAlreadyExists")]
        RemoteFolderAlreadyExists,

        /// <summary>
        /// Describes a RemoteFolderNotFoundException.
        /// </summary>
        [Description("OSM_Activity_RemoteFolderNotFound")]
        RemoteFolderNotFound,

        /// <summary>
        /// Describes an AccountOfflineException.
        /// </summary>
        [Description("OSM_Activity_AccountOffline")]
        AccountOffline,

        /// <summary>
        /// Describes a LowServerSpaceException.
        /// </summary>
        [Description("OSM_Activity_LowServerSpace")]
        LowServerSpace,

        #endregion
    }
}
