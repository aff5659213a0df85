/*
 * Named-pipe settings for the Uwp shell context menu service. FullAddress joins the base address
 * and endpoint name with "/", and ServicesHost uses BaseAddress and EndPointAddress to open the
 * host.
 */
using Synchronizer.WCF.Contracts;

namespace Synchronizer.WCF.Services
{
    public class UwpShellContextMenuServiceConfiguration : IServiceConguration
    {
        public UwpShellContextMenuServiceConfiguration()
        {
            EndPointAddress = "ShellContextMenuService";
            BaseAddress = "net.pipe://localhost/OfficeSuiteUwp";
            FullAddress = $"{BaseAddress}/{EndPointAddress}";

        }
        public string EndPointAddress { get; }

        public string BaseAddress { get; }

        public string FullAddress { get;}
    }
}
