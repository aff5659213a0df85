namespace MiraLor.WCF {
  public class WpfServiceConfiguration : IServiceConguration {
    public WpfServiceConfiguration() {
      EndPointAddress = "NotificationService";
      BaseAddress = "net.pipe://localhost/OfficeSuiteWpf";
      FullAddress = BaseAddress + "/" + EndPointAddress;
    }

    #region IServiceConguration Members

    public string EndPointAddress { get; private set; }
    public string BaseAddress { get; private set; }
    public string FullAddress { get; private set; }

    #endregion
  }
}
