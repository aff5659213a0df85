/*
 * Requires non-empty Username and DisplayName, each reporting the localized FieldRequired text, by
 * adding NotEmptyRule instances to the inherited Rules collection.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Validation.AccountSetup
{
    public class StandardValidator : LocalizedBaseValidator, IStandardValidator
    {
        public StandardValidator(MiraLor.Localization.ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            Rules.Add(new NotEmptyRule("Username", LStr("FieldRequired")));
            Rules.Add(new NotEmptyRule("DisplayName", LStr("FieldRequired")));
        }
    }
}
