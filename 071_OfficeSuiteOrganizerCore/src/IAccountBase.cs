using QuareFen.Telemetry;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using System;

namespace OfficeSuite.Organizer.Core
{
	/// <summary>
	/// Defines basic functionality of a mail account.
	/// </summary>
	public interface IAccountBase : IDisposable
	{
		#region methods
		Account Account { get; }

		void EnsureLocalFolders();

		void ConnectToDatabase();

		void DisconnectFromDatabase();
		/// <summary>
		/// Task-returning counterparts of GoOnline and GoOffline, taking no cancellation token.
		/// </summary>
		System.Threading.Tasks.Task GoOnlineAsync();
		System.Threading.Tasks.Task GoOfflineAsync(Enums.OfflineReason offlinReason);

		void GoOnline();

		/// <summary>
		/// Marks the account as offline with a specified offline reason during which the account will not have any connection 
		/// with its server and will work locally with the equivalent local account.
		/// </summary>
		void GoOffline(Enums.OfflineReason offlinReason);

		/// <summary>
		/// Unlike IAccount, the account type is settable here.
		/// </summary>
		AccountType AccountType { get; set; }
		string DisplayName { get; set; }


		#endregion
		#region properties
		event EventHandler<EventArgs> OfflineReasonChanged;
		#endregion

		Enums.OfflineReason OfflineReason { get; }
	}
}
