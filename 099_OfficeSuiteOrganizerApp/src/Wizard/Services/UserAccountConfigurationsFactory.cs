/*
 * Supplies the account wizard with its map from account type to configuration by wrapping the
 * wizard context and the injected signature service in an adapter, which is itself returned as the
 * read-only dictionary.
 */
namespace OfficeSuite.Organizer.App.Wizard.Services;

using System.Collections.Generic;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

internal class UserAccountConfigurationsFactory : IUserAccountConfigurationsFactory
{
    private readonly ISignatureService signatureService;

    public UserAccountConfigurationsFactory(ISignatureService signatureService)
    {
        this.signatureService = signatureService;
    }

    public IReadOnlyDictionary<AccountType, IAccountConfigurationContext> CreateConfigurations(
        AccountWizardContext context)
    {
        // Each call makes a new adapter over the given context.
        return new UserAccountConfigurationsAdapter(this.signatureService, context);
    }
}
