/*
 * Supplies the addresses a WCF client needs to reach the service.
 */
namespace MiraLor.WCF {
  public interface IServiceConguration {
    string EndPointAddress { get; }
    string BaseAddress { get; }
    string FullAddress { get; }
  }
}
