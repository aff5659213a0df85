using System;

namespace OfficeSuite.Storage.Enums
{
    /// <summary>
    /// Possible status of sync
    /// </summary>
    [Flags]
    public enum SyncStatus
    {
        /// <summary>
        /// Indicates nothing needs to be synced
        /// </summary>
        Synced = 0x00,

        /// <summary>
        /// Indicates something changed on the client and needs pushed to the server
        /// </summary>
        SyncClientToServer = 0x01,

        /// <summary>
        /// Indicates somehting changed on the server and needs pulled to the client
        /// </summary>
        SyncServerToClient = 0x02,

        /// <summary>
        /// Indicates the last attempt to send the change to the server failed
        /// </summary>
        ErrorSyncing = 0x04,
    }
}
