/*
 * Named-pipe address parts; TelreZoServiceClient reads only FullAddress from them.
 */
namespace Synchronizer.WCF.Contracts
{
	public interface IServiceConguration
	{
		string EndPointAddress { get; }
		string BaseAddress { get; }
		string FullAddress { get; }
	}
}
