using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Contains account configuration data.
    /// </summary>
    public interface IAccountConfiguration
    {
        /// <summary>
        /// The account type.
        /// </summary>
        AccountType AccountType { get; }
    }
}
