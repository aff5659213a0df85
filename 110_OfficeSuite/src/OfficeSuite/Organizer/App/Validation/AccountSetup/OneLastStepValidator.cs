/*
 * Requires a non-empty DisplayName, failing with the localized FieldRequired message; the rule
 * goes into the inherited Rules collection through the base qualifier.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Validation.AccountSetup
{
    public class OneLastStepValidator : LocalizedBaseValidator, IOneLastStepValidator
    {

        public OneLastStepValidator(MiraLor.Localization.ILocalization localization) : base(localization)
        {

        }

        public override void InitializeRules()
        {
            base.Rules.Add(new NotEmptyRule("DisplayName",LStr("FieldRequired")));
        }
    }
}
