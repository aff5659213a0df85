/*
 * Checks on a login change that Username is not empty, and shows the localized "FieldRequired"
 * text if it is.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;

namespace GalreRex.Mail.Wpf.Validation
{
    public class ChangeLoginValidator : LocalizedBaseValidator, IChangeLoginValidator
    {
        public ChangeLoginValidator(ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            AddNonEmptyRule("Username", LStr("FieldRequired"));
        }
    }
}
