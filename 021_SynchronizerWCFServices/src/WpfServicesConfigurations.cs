/*
 * Endpoint set for the Wpf variant: both services get their Wpf configurations, created once in
 * the constructor.
 */
using Synchronizer.WCF.Contracts;

namespace Synchronizer.WCF.Services
{
    public class WpfServicesConfigurations : IServicesConfigurations
    {
        public WpfServicesConfigurations()
        {
            TelreZo = new WpfServiceConfiguration();
            ShellContextMenu = new WpfShellContextMenuServiceConfiguration();
        }

        public IServiceConguration TelreZo { get; }
        public IServiceConguration ShellContextMenu { get; }
    }
}
