/*
 * Named-pipe settings for the Wpf shell context menu service. It uses the same endpoint name as
 * the Uwp one but its own base address, so the two variants listen on different pipes.
 */
using Synchronizer.WCF.Contracts;

namespace Synchronizer.WCF.Services
{
    public class WpfShellContextMenuServiceConfiguration : IServiceConguration
    {
        public WpfShellContextMenuServiceConfiguration()
        {
            EndPointAddress = "ShellContextMenuService";
            BaseAddress = "net.pipe://localhost/OfficeSuiteWpf";
            FullAddress = $"{BaseAddress}/{EndPointAddress}";

        }
        public string EndPointAddress { get; }

        public string BaseAddress { get; }

        public string FullAddress { get;}
     }
}
