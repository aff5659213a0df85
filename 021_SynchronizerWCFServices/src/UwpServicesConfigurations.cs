/*
 * Endpoint set for the Uwp variant: both services get their Uwp configurations, created once in
 * the constructor.
 */
using Synchronizer.WCF.Contracts;

namespace Synchronizer.WCF.Services
{
    public class UwpServicesConfigurations : IServicesConfigurations
    {
        public UwpServicesConfigurations()
        {
            TelreZo = new UwpServiceConfiguration();
            ShellContextMenu = new UwpShellContextMenuServiceConfiguration();
        }

        public IServiceConguration TelreZo { get; }
        public IServiceConguration ShellContextMenu { get; }
    }
}
