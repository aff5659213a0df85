/*
 * Accepts a horizontal text scaling entry only when its text parses as a number from 0.01 to
 * 64000, both ends included. Any other input gets the localized range message showing those
 * bounds.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using OfficeSuite.Localization;


namespace PDFEditorApp.PageObjectProperties
{
    class HorizontalTextScalingValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            #region Local variables
            var rangeMin = 0.01;
            Double rangeMax = 64000;
            #endregion Local variables

            // For example, the panel's default 100 passes, while "0", "-5" and text that does not
            // parse all fail.
            if (Double.TryParse(value.ToString(), out double uiValue))
            {
                if ((uiValue >= rangeMin) && (uiValue <= rangeMax))
                {
                    return ValidationResult.ValidResult;
                }
            }

            // Unlike the other range rules here, the bounds are turned into strings before
            // formatting, so 0.01 appears in the message as that string.
            return new ValidationResult(false, string.Format(LocalizersRegistry.Localize("Validation_ValidatedNumericEntryNotInRange"), rangeMin.ToString(), rangeMax.ToString()));
        }
    }
}
