using Synchronizer.WCF.Contracts;

namespace Synchronizer.WCF.Services
{
    /// <summary>
    /// Wpf shell context menu configuration
    /// </summary>
    public class WpfShellContextMenuServiceConfiguration : IServiceConguration
    {
        /// <summary>
        /// Full address works out to the base address, a slash, then the endpoint name; the app
        /// must host the service there.
        /// </summary>
        public WpfShellContextMenuServiceConfiguration()
        {
            EndPointAddress = "ShellContextMenuService";
            BaseAddress = "net.pipe://localhost/OfficeSuiteWpf";
            FullAddress = BaseAddress + "/" + EndPointAddress;
        }

        public string EndPointAddress { get; }
        public string BaseAddress { get; }
        public string FullAddress { get; }
    }
}
