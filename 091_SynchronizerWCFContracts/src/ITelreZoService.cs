/*
 * Declares the service contract a client reaches over a named pipe. SessionMode.Required makes the
 * binding supply a session, which NetNamedPipeBinding does. Most operations are request-reply;
 * RecentFileRequest and Send are one-way, so the caller gets no result and no service fault back.
 */
namespace Synchronizer.WCF.Contracts
{
	using Synchronizer.WCF.Contracts.DataContracts;
	using System;
	using System.ServiceModel;

	[ServiceContract(SessionMode = SessionMode.Required)]
	public interface ITelreZoService
	{
		[OperationContract(IsOneWay = false)]
		SyncedFile GetSyncedFileByPath(string account, string filePath);
		[OperationContract(IsOneWay = false)]
		SyncedFile GetLastKnownSyncedFileByPath(string account, string filePath);

		[OperationContract(IsOneWay = false)]
		SyncedFile GetSyncedFileByKey(string account, string key);

		[OperationContract(IsOneWay = false)]
		Profile GetUserData();

		[OperationContract(IsOneWay = false)]
		Boolean IsSyncPaused();

		[OperationContract(IsOneWay = false)]
		Int64 GetVersion();

		/// <summary>
		/// One-way: the call returns once the message is sent, not once the service has handled it.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void RecentFileRequest(string filePath, string recentFileCategory);
		
		[OperationContract(IsOneWay = false)]
		Int64 GetApiVersion();

		[OperationContract(IsOneWay = true)]
		void Send(FileInfoNotification notification);

		/// <summary>
		/// The sync folder and a localized text, as the shell extension (050) asks for them.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		string GetRootFolder();

		[OperationContract(IsOneWay = false)]
		string Localize(string key);
	}
}
