/*
 * Builds the account wizard's configuration contexts per account type by wrapping the wizard
 * context and the signature service in an adapter that is returned as a read-only dictionary keyed
 * by account type.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    internal class UserAccountConfigurationsFactory : IUserAccountConfigurationsFactory
    {
        private readonly ISignatureService signatureService;

        public UserAccountConfigurationsFactory(ISignatureService signatureService)
        {
            this.signatureService = signatureService;
        }

        public IReadOnlyDictionary<AccountType, IAccountConfigurationContext> CreateConfigurations(AccountWizardContext context)
        {
            // A new adapter is created on every call, and all adapters share the same signature
            // service.
            return new UserAccountConfigurationsAdapter(signatureService, context);
        }
    }
}
