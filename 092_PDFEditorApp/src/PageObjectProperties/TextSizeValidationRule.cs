/*
 * Validates a text size by parsing it with the binding culture and requiring 0.1 to 1440.
 */
namespace PDFEditorApp.PageObjectProperties
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using OfficeSuite.Localization;

    public class TextSizeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            float minValue = 0.1f;
            float maxValue = 1440f;
            try
            {
                // A bad format, empty text, overflow or null value throws inside the try. An
                // out-of-range number is raised deliberately, so every failure reaches the single
                // catch.
                var doubleValue = double.Parse(value.ToString(), cultureInfo.NumberFormat);
                if (doubleValue < minValue || doubleValue > maxValue)
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            catch
            {
                var message = LocalizersRegistry.Localize("Validation_ValidatedNumericEntryNotInRange");
                // The minimum is formatted as "0.0", giving 0.1, and the maximum with plain
                // ToString, giving 1440.
                var errorMsg = string.Format(
                    message,
                    minValue.ToString("0.0"),
                    maxValue.ToString());
                return new ValidationResult(false, errorMsg);
            }

            return ValidationResult.ValidResult;
        }
    }
}
