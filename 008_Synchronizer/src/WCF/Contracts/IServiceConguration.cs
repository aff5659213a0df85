/*
 * Address parts used to locate a WCF service endpoint.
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
