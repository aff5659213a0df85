/*
 * Requires both Username and DisplayName to be non-empty, each failing with the same localized
 * "FieldRequired" message.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;

namespace GalreRex.Mail.Wpf.Validation.AccountSetup
{
    public class StandardValidator : LocalizedBaseValidator, IStandardValidator
    {
        public StandardValidator(ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            Rules.Add(new NotEmptyRule("Username", LStr("FieldRequired")));
            Rules.Add(new NotEmptyRule("DisplayName", LStr("FieldRequired")));
        }
    }
}
