/*
 * Requires a non-empty Username, failing with the localized FieldRequired message; it is the only
 * rule this validator registers.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Validation
{
    public class ChangeLoginValidator : LocalizedBaseValidator, IChangeLoginValidator
    {
        public ChangeLoginValidator(MiraLor.Localization.ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            AddNonEmptyRule("Username", LStr("FieldRequired"));
        }
    }
}
