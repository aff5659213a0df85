/*
 * Adds no rules of its own and exposes an email format check that hands the address straight to
 * MailValidation.IsValidEmailAddress.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Core.Utils;
using GalreRex.Mail.Wpf.ViewModels.Compose;

namespace GalreRex.Mail.Wpf.Validation
{
    public class ComposeValidator : LocalizedBaseValidator, IComposeValidator
    {
        public ComposeValidator(ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
        }

        public bool IsValidEmailAddress(string emailAddress)
        {
            return MailValidation.IsValidEmailAddress(emailAddress);
        }
    }
}
