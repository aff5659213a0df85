using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    /// <summary>
    /// A service that provides the server provide type
    /// given an email address
    /// </summary>
    public interface IServerProviderTypeService
    {
        /// <summary>
        /// Gets the server provider type for a given email address
        /// </summary>
        ServerProviderType GetServerProviderType(string emailAddress);

        /// <summary>
        /// Returns domain for a given server provider type
        /// </summary>
        string GetDomainByServerProviderType(ServerProviderType serverProviderType);
    }
}
