/*
 * Validates the last wizard step with one rule: DisplayName must not be empty, reported with the
 * localized "FieldRequired" message.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Wpf.ViewModels.AccountSetup;

namespace GalreRex.Mail.Wpf.Validation.AccountSetup
{
    public class OneLastStepValidator : LocalizedBaseValidator, IOneLastStepValidator
    {
        public OneLastStepValidator(ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            Rules.Add(new NotEmptyRule("DisplayName", LStr("FieldRequired")));
        }
    }
}
