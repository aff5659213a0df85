/*
 * Validates account settings with a single rule: DisplayName must not be empty, failing with the
 * localized FieldRequired text that LStr looks up through the base validator.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Validation
{
    public class AccountSettingsValidator : LocalizedBaseValidator, IAccountSettingsValidator
    {
        public AccountSettingsValidator(MiraLor.Localization.ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            AddNonEmptyRule("DisplayName", LStr("FieldRequired"));
        }
    }
}
