/*
 * Describes an account configuration by its AccountType, and returns a list of configuration
 * contexts in which includeSelf decides whether this context appears.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface IAccountConfigurationContext
    {
        AccountType AccountType { get; }

        IList<IAccountConfigurationContext> GetConfigurations(bool includeSelf = false);
    }
}
