/*
 * Mutable result of a sync pass: status bit flags, connection state, error code and message, and
 * optional new access rights, with boolean helpers that each test one Status bit.
 */
namespace MiraLor.ViewModels.Collaboration
{
    public class CollaborationSyncResult
    {
        public SyncStatus Status;

        public ConnectionState ServerConnectionState;

        /// <summary>
        /// Defaults to NoError, so a result that never sets it reports no error.
        /// </summary>
        public ErrorResponseCode ErrorCode = ErrorResponseCode.NoError;

        public string ErrorMessage;

        public bool HasNewAccessRights;

        public ShareAccessRights NewAccessRights;

        /// <summary>
        /// Each helper masks one bit: Status 0x200009 gives RestoreCompleted,
        /// AllOperationsSentToServer and HasError true, but AllOperationsReceived false.
        /// </summary>
        public bool RestoreCompleted => (this.Status & SyncStatus.RestoreCompleted) == SyncStatus.RestoreCompleted;

        public bool AllOperationsReceived => (this.Status & SyncStatus.AllOperationsReceivedFromServer) == SyncStatus.AllOperationsReceivedFromServer;

        public bool AllOperationsSentToServer => (this.Status & SyncStatus.AllOperationsSentToServer) == SyncStatus.AllOperationsSentToServer;

        public bool HasError => (this.Status & SyncStatus.Error) == SyncStatus.Error;

        public bool IsProxyMissing => (this.Status & SyncStatus.ProxyMissing) == SyncStatus.ProxyMissing;

        public enum ConnectionState
        {
            Offline,

            Online
        }

        public enum ErrorResponseCode
        {
            NoError = 0x0,

            BadFormedRequest,

            NoCollaborationOnThisVersion,

            NoCollaborationOnThisFile,

            DocumentDeletedOnServer,

            VersionGeneratorFailing,

            InsufficientRights
        }

        public enum ShareAccessRights
        {
            /// <summary>
            /// ReadFallback is zero, so an unset NewAccessRights field reads as ReadFallback.
            /// </summary>
            ReadFallback = 0,
            Read = 1,
            Write = 2,
            None = 3
        }

        /// <summary>
        /// Used as a bit set though it is not marked Flags. Ok is zero and so cannot be tested with
        /// a mask, and PendingServerChanges has no helper here.
        /// </summary>
        public enum SyncStatus
        {
            Ok = 0x0,

            /// <summary>If this flag is set, then "RestoreCompleted" is set to true.</summary>
            RestoreCompleted = 0x1,

            PendingServerChanges = 0x2,

            AllOperationsReceivedFromServer = 0x4,

            AllOperationsSentToServer = 0x8,

            ProxyMissing = 0x100000,

            Error = 0x200000
        }
    }
}
