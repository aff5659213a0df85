/*
 * Accepts a line-spacing entry only when its text parses as a number from 1 to 5, both ends
 * included. Any other input gets the localized range message filled in with those bounds.
 */
using OfficeSuite.Localization;
using System.Globalization;
using System.Windows.Controls;

namespace PDFEditorApp.PageObjectProperties
{
    public class LineSpacingValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            #region Local variables
            double rangeMin = 1;
            double rangeMax = 5;
            #endregion Local variables

            if (double.TryParse(value.ToString(), out double uiValue))
            {
                // For example, FontControl's default line height of 1.2 passes, while 0.5 and 5.5
                // fail.
                if (uiValue >= rangeMin && uiValue <= rangeMax)
                {
                    return ValidationResult.ValidResult;
                }
            }

            return new ValidationResult(false, string.Format(LocalizersRegistry.Localize("Validation_ValidatedNumericEntryNotInRange"), rangeMin, rangeMax));
        }
    }
}
