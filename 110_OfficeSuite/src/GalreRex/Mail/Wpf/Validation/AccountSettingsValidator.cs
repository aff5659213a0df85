/*
 * Validates account settings with a single rule that DisplayName must not be empty, using the
 * localized "FieldRequired" text as its message.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;

namespace GalreRex.Mail.Wpf.Validation
{
    public class AccountSettingsValidator : LocalizedBaseValidator, IAccountSettingsValidator
    {
        public AccountSettingsValidator(ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            AddNonEmptyRule("DisplayName", LStr("FieldRequired"));
        }
    }
}
