namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;

/// <summary>
/// Factory class responsible with the creation of user account configuration types.
/// </summary>
public interface IUserAccountConfigurationsFactory
{
    /// <summary>
    /// Creates the configuration settings that are specific to the user account being built.
    /// </summary>
    /// <param name="context">The account wizard context.</param>
    /// <returns>A collection of <see cref="IAccountConfigurationContext"/> objects based on each account type.</returns>
    IReadOnlyDictionary<AccountType, IAccountConfigurationContext> CreateConfigurations(
        AccountWizardContext context);
}
