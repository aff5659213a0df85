/*
 * Requires both Username and Password to be non-empty, each failing with the localized
 * FieldRequired message. The rules are added as NotEmptyRule objects straight into the inherited
 * Rules collection instead of going through AddNonEmptyRule.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Validation.AccountSetup
{
    public class CalendarPasswordValidator : LocalizedBaseValidator, ICalendarPasswordValidator
    {
        #region Ctor

        public CalendarPasswordValidator(MiraLor.Localization.ILocalization localization) : base(localization)
        {
        }
        #endregion

        public override void InitializeRules()
        {
            Rules.Add(new NotEmptyRule("Username", LStr("FieldRequired")));
            Rules.Add(new NotEmptyRule("Password", LStr("FieldRequired")));
        }
    }
}
