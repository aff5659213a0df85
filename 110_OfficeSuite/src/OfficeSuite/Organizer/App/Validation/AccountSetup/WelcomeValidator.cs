/*
 * Validates the welcome view model's EmailAddress with three rules on the same property. The
 * address must be non-empty, must pass MailValidation's format check, and must not match an
 * account that the injected mail application already holds.
 */
using System;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Validation.AccountSetup
{
    public class WelcomeValidator : LocalizedBaseValidator, IWelcomeValidator
    {

        private readonly IMailHostDataService setupService;
        private readonly IMailApplication application;

        #region Ctor
        public WelcomeValidator(IMailHostDataService setupService, IMailApplication application, MiraLor.Localization.ILocalization localization)
        : base(localization)
        {
            this.setupService = setupService;
            this.application = application;
        }
        #endregion

        public override void InitializeRules()
        {
            AddNonEmptyRule("EmailAddress", LStr("FieldRequired"));
            // Format is checked separately from emptiness, so an empty field can report both
            // FieldRequired and InvalidEmail, depending on how the base combines results.
            Rules.Add("EmailAddress", LStr("InvalidEmail"), 
                (AccountWizardWelcomeViewModel vm) => MailValidation.IsValidEmailAddress(vm.EmailAddress));

            Rules.Add("EmailAddress", LStr("OSM_MailAlreadyAdded"), 
                (AccountWizardWelcomeViewModel vm) => !application.GetAccounts<IMailAccount>().Any(mailAccount => mailAccount.MailAddress.Equals(vm.EmailAddress, StringComparison.InvariantCultureIgnoreCase)));
        }
    }
}
