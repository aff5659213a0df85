namespace Synchronizer.WCF.Contracts
{
	/// <summary>
	/// Supplies the WPF pipe address. FullAddress is built once in the constructor as BaseAddress,
	/// a slash, then EndPointAddress.
	/// </summary>
	public class WpfServiceConfiguration : IServiceConguration
	{
		public WpfServiceConfiguration()
		{
			EndPointAddress = "NotificationService";
			// Only this base segment differs from UwpServiceConfiguration; the endpoint name is
			// shared.
			BaseAddress = "net.pipe://localhost/OfficeSuiteWpf";
			FullAddress = BaseAddress + "/" + EndPointAddress;
		}

		public string EndPointAddress { get; }
		public string BaseAddress { get; }
		public string FullAddress { get; }
	}
}
