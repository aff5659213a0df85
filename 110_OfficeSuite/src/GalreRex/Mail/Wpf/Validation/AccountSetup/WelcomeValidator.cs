/*
 * Validates the email address on the wizard's welcome step with three rules on the same property.
 * The address must be non-empty, must pass the format check of IMailHostDataService, and must not
 * match any account that the application already holds.
 */
using System.Linq;
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Mail.Wpf.ViewModels.AccountSetup;

namespace GalreRex.Mail.Wpf.Validation.AccountSetup
{
    public class WelcomeValidator : LocalizedBaseValidator, IWelcomeValidator
    {
        private readonly IMailHostDataService setupService;
        private readonly IApplication application;

        public WelcomeValidator(IMailHostDataService setupService, IApplication application, ILocalization localization) : base(localization)
        {
            this.setupService = setupService;
            this.application = application;
        }

        public override void InitializeRules()
        {
            AddNonEmptyRule(nameof(AccountWizardWelcomeViewModel.EmailAddress), LStr("FieldRequired"));
            Rules.Add<AccountWizardWelcomeViewModel>(nameof(AccountWizardWelcomeViewModel.EmailAddress), LStr("InvalidEmail"),
                vm => setupService.IsValidEmailAddress(vm.EmailAddress));
            // The comparison uses InvariantCultureIgnoreCase, so an address that differs from an
            // existing account only in letter case is still rejected. When there are no accounts,
            // Any returns false and the rule passes.
            Rules.Add<AccountWizardWelcomeViewModel>(nameof(AccountWizardWelcomeViewModel.EmailAddress), LStr("OSM_MailAlreadyAdded"), vm => !(application.MailAccounts.Any(mailAccount =>
            {
                return mailAccount.MailAddress.Equals(vm.EmailAddress, System.StringComparison.InvariantCultureIgnoreCase);
            })));
        }
    }
}
