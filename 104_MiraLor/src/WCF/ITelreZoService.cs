/*
 * Declares the operations a client calls on the service: a one-way file notification, plus
 * request-reply lookups for synced files, the user profile, pause state, root folder and localized
 * strings.
 */
using MiraLor.WCF;
using System.ServiceModel;
using MiraLor.WCF.DataContracts;

namespace MiraLor.WCF
{
    /// <summary>
    /// SessionMode.Required means any binding used with this contract must support sessions.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface ITelreZoService
    {
        /// <summary>
        /// One-way, so the caller receives no reply or fault for this call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Send(FileInfoNotification notification);

        [OperationContract(IsOneWay = false)]
        SyncedFile GetSyncedFileByPath(string account, string filePath);

        [OperationContract(IsOneWay = false)]
        SyncedFile GetSyncedFileByKey(string account, string key);

        [OperationContract(IsOneWay = false)]
        Profile GetUserData();

        [OperationContract(IsOneWay = false)]
        bool IsSyncPaused();

        [OperationContract(IsOneWay = false)]
        string GetRootFolder();

        [OperationContract(IsOneWay = false)]
        string Localize(string key);
    }
}
