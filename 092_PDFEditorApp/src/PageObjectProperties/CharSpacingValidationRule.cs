/*
 * Accepts a character-spacing entry only when its text parses as a number between -10 and 10, both
 * ends included. Otherwise it returns a failed result carrying the localized range message filled
 * in with those bounds.
 */
using OfficeSuite.Localization;
using System.Globalization;
using System.Windows.Controls;

namespace PDFEditorApp.PageObjectProperties
{
    public class CharSpacingValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            #region Local variables
            double rangeMin = -10;
            double rangeMax = 10.0;
            #endregion Local variables

            // The value is turned into text and then parsed, so a boxed number and a typed string
            // go through the same check. Text that does not parse falls through to the same
            // failure as an out-of-range number.
            if (double.TryParse(value.ToString(), out double uiValue))
            {
                // For example, "-10" and "10" pass, while "10.5" and "abc" both produce the range
                // message.
                if (uiValue >= rangeMin && uiValue <= rangeMax)
                {
                    return ValidationResult.ValidResult;
                }
            }

            return new ValidationResult(false, string.Format(LocalizersRegistry.Localize("Validation_ValidatedNumericEntryNotInRange"), rangeMin, rangeMax));
        }
    }
}
