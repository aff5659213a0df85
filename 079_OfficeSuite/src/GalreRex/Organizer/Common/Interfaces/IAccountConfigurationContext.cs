/*
 * Reports the account type and returns related configuration contexts, including the implementing
 * context itself only when includeSelf is true; it defaults to false.
 */
using OfficeSuite.Organizer.Common.Enums;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IAccountConfigurationContext
    {
        AccountType AccountType { get; }
        IList<IAccountConfigurationContext> GetConfigurations(bool includeSelf = false);
    }
}
