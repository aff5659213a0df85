/*
 * Defines the WCF contract a client uses to report file changes and to ask for synced files, the
 * user profile, the pause state, the root folder and localized strings. SessionMode.Required means
 * the binding must support sessions, which the named-pipe binding does.
 */
using System.ServiceModel;
using MiraLor.WCF.DataContracts;

namespace MiraLor.WCF {
  [ServiceContract(SessionMode = SessionMode.Required)]
  public interface ITelreZoService {
    /// <summary>
    /// The only one-way operation, so the caller gets no reply or fault back; all others wait for
    /// an answer.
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

    [OperationContract(IsOneWay=false)]
    string GetRootFolder();

    [OperationContract(IsOneWay = false)]
    string Localize(string key);
  }
}
