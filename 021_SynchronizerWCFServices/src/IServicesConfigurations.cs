/*
 * Supplies the two endpoint configurations that ServicesHost opens.
 */
namespace Synchronizer.WCF.Services
{
    public interface IServicesConfigurations
    {
        Contracts.IServiceConguration TelreZo { get; }
        Contracts.IServiceConguration ShellContextMenu { get; }
    }
}
