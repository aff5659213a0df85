using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core
{
	/// <summary>
	/// Defines an account inside the OfficeSuite.Organizer infrastructure.
	/// </summary>
	public interface IAccount : INamedObject, IDisposable
	{
		Account Account { get; }

		bool IsLocal { get; }

		bool IsTemp { get; }

		/// <summary>
		/// Gets a value indicating whether the account is online.
		/// </summary>
		bool IsOnline { get; }

		/// <summary>
		/// Whether local services are running, started and stopped by StartLocalServicesAsync and
		/// StopLocalServicesAsync.
		/// </summary>
		bool LocalServicesRunning { get; }

		/// <summary>
		/// Ensures inbox, outbox, and deleted items folder exist for this account.
		/// </summary>
		void EnsureLocalFolders();

		void CleanDatabase();

		Task DisconnectFromDatabaseAsync();

		/// <summary>
		/// Brings the account online; does nothing if already online.
		/// </summary>
		Task GoOnlineAsync(CancellationToken cancellationToken);

		/// <summary>
		/// Marks the account as offline with a specified offline reason during which the account will not have any connection 
		/// with its server and will work locally with the equivalent local account.
		/// </summary>
		Task GoOfflineAsync(Enums.OfflineReason offlinReason, CancellationToken cancellationToken);

		Task SynchronizeAsync(CancellationToken cancellationToken);

		Task StartLocalServicesAsync(CancellationToken cancellationToken);

		Task StopLocalServicesAsync(CancellationToken cancellationToken);

		event EventHandler<EventArgs> OfflineReasonChanged;
		event EventHandler<EventArgs> IsSynchronizingChanged;
		event EventHandler<FolderCreated<IFolder>> FolderCreated;
		event EventHandler<FoldersDeleted<IFolder>> FoldersDeleted;
		event EventHandler<FolderUpdated<IFolder>> FolderUpdated;
		event EventHandler<EventArgs> NetworkStatusChanged;
		event EventHandler<EventArgs> OperationStatusChanged;
		event EventHandler<EventArgs> IsOnlineChanged;
		event EventHandler<EventArgs> ServerBusyChanged;
		NetworkStatus NetworkStatus { get; }
		OperationStatus OperationStatus { get; }

		/// <summary>
		/// Why the last network failure happened, such as an authentication or certificate error.
		/// </summary>
		NetworkFailureReason LastNetworkFailureReason { get; }

		Task SyncFolderTreeAsync();

		event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;
		event EventHandler<CertificateValidationErrorEventArgs> CertificateValidationError;
        AccountType AccountType { get; }

		/// <summary>
		/// Gets type of the protocol used with the server.
		/// </summary>
		ProtocolType ProtocolType { get; }

		/// <summary>
		/// Gets or sets a display name of the account.
		/// </summary>
		string DisplayName { get; set; }

		/// <summary>
		/// Gets a data service for handling account folders.
		/// </summary>
		IFolderDataService<IFolder> Folders { get; }

		IItemSearchService Search { get; }

		/// <summary>
		/// Gets a value indicating whether the account supports OAuth.
		/// </summary>
		bool IsOauth { get; }
        string OutgoingServerAddress { get; set; }

		int OutgoingServerPort { get; set; }

		bool IsSynchronizing { get; }

		/// <summary>
		/// UTC time when the account data saved to the cloud
		/// </summary>
		DateTime? LastSyncDateUtc { get; }

		Enums.OfflineReason OfflineReason { get; }


		void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults);

		ServerProviderType ServerProviderType { get; }

		/// <summary>
		/// Last server-busy notice received, or null.
		/// </summary>
		ServerBusy ServerBusy { get; }

		IAccountRemoteItemIdMapProvider RemoteItemIdMapProvider { get; }
	}
}
