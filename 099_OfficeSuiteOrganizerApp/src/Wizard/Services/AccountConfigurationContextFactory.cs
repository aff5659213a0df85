using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    /// <summary>
    /// Only stores the signature service; it exposes no members of its own here.
    /// </summary>
    internal class AccountConfigurationContextFactory : IAccountConfigurationContextFactory
    {
        private readonly ISignatureService signatureService;

        public AccountConfigurationContextFactory(ISignatureService signatureService)
        {
            this.signatureService = signatureService;
        }
    }
}
