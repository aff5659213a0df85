namespace Synchronizer.WCF.Contracts
{
	using Synchronizer.WCF.Contracts.DataContracts;
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Description;

	/// <summary>
	/// Forwards each call unchanged to a ClientBase channel whose endpoint is built in code from an
	/// IServiceConguration: the contract description, a default NetNamedPipeBinding and the
	/// configured FullAddress. Because the endpoint is passed in, no application configuration
	/// entries are read. The configuration chosen, WPF or UWP, decides which pipe the calls go to.
	/// The first call on Channel opens it implicitly.
	/// </summary>
	public class TelreZoServiceClient : ClientBase<ITelreZoService>
	{
		/// <summary>
		/// config must not be null, and FullAddress must be a valid URI, or the base constructor
		/// call throws before the proxy exists.
		/// </summary>
		public TelreZoServiceClient(IServiceConguration config) : base(
			new ServiceEndpoint(
				ContractDescription.GetContract(typeof(ITelreZoService)),
				new NetNamedPipeBinding(),
				new EndpointAddress(config.FullAddress)))
		{
		}

		public SyncedFile GetSyncedFileByPath(string account, string filePath)
		{
			return Channel.GetSyncedFileByPath(account, filePath);
		}

		public SyncedFile GetLastKnownSyncedFileByPath(string account, string filePath)
		{
			return Channel.GetLastKnownSyncedFileByPath(account, filePath);
		}

		public SyncedFile GetSyncedFileByKey(string account, string key)
		{
			return Channel.GetSyncedFileByKey(account, key);
		}

		public Profile GetUserData()
		{
			return Channel.GetUserData();
		}

		public Boolean IsSyncPaused()
		{
			return Channel.IsSyncPaused();
		}

		/// <summary>
		/// One-way on the contract, so this returns without waiting for the service to finish the
		/// request.
		/// </summary>
		public void RecentFileRequest(string filePath, string recentFileCategory)
		{
			Channel.RecentFileRequest(filePath, recentFileCategory);
		}

		public Int64 GetVersion()
		{
			return Channel.GetVersion();
		}

		public Int64 GetApiVersion()
		{
			return Channel.GetApiVersion();
		}

		/// <summary>
		/// One-way as well: a failure inside the service does not surface here.
		/// </summary>
		public void Send(FileInfoNotification notification)
		{
			Channel.Send(notification);
		}
	}
}
