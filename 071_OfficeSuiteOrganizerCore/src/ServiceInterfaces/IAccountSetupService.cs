using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    /// <summary>
    /// Configures the accounts that the user sets up and loads the configured ones.
    /// </summary>
    public interface IAccountSetupService : IAccountLoader, IAccountConfigurationService
    {
    }
}
