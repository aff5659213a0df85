namespace Synchronizer.WCF.Contracts
{
	/// <summary>
	/// Supplies the UWP pipe address. FullAddress is built once in the constructor as BaseAddress,
	/// a slash, then EndPointAddress.
	/// </summary>
	public class UwpServiceConfiguration : IServiceConguration
	{
		public UwpServiceConfiguration()
		{
			EndPointAddress = "NotificationService";
			// Only this base segment differs from WpfServiceConfiguration; the endpoint name is
			// shared.
			BaseAddress = "net.pipe://localhost/OfficeSuiteUwp";
			FullAddress = BaseAddress + "/" + EndPointAddress;
		}

		public string EndPointAddress { get; }
		public string BaseAddress { get; }
		public string FullAddress { get; }
	}
}
