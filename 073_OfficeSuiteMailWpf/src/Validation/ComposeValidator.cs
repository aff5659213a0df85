/*
 * Composition validator that defines no rules and passes email address checks straight to the
 * shared MailValidation helper.
 */
using MiraLor.Localization;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Mail.Wpf.Validation
{
    public class ComposeValidator : LocalizedBaseValidator, IComposeValidator
    {
        public ComposeValidator(ILocalization localization) : base(localization)
        {
        }

        /// <summary>
        /// Empty override, so this class registers no validation rules.
        /// </summary>
        public override void InitializeRules()
        {
        }

        public bool IsValidEmailAddress(string emailAddress)
        {
            return MailValidation.IsValidEmailAddress(emailAddress);
        }
    }
}
