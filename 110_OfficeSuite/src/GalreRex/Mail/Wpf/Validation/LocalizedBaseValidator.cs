/*
 * Base for validators whose messages come from ILocalization: LStr turns a resource key into
 * localized text for the rules set up in InitializeRules.
 */
using MiraLor.Localization;
using OfficeSuite.Framework.Wpf.Validation;

namespace OfficeSuite.Organizer.Wpf.Validation
{
    public abstract class LocalizedBaseValidator : BaseValidator
    {
        private readonly ILocalization localization;

        protected LocalizedBaseValidator(ILocalization localization)
        {
            this.localization = localization;
        }

        protected string LStr(string resName)
        {
            return this.localization.Localize(resName);
        }
    }    
}
