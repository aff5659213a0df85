/*
 * Accepts a paragraph spacing entry only if it parses as a double from 0 to 1000 inclusive;
 * otherwise it returns a localized message filled with both bounds.
 */
namespace PDFEditorApp.PageObjectProperties
{
    using System.Globalization;
    using System.Windows.Controls;
    using OfficeSuite.Localization;

    public class ParagraphSpacingValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            const double minValue = 0;
            const double maxValue = 1000;
            // TryParse uses the current culture, not cultureInfo. A null value throws here, since
            // ToString is called outside any try.
            if (double.TryParse(value.ToString(), out double doubleValue) && doubleValue >= minValue && doubleValue <= maxValue)
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                var message = LocalizersRegistry.Localize("Validation_ValidatedNumericEntryNotInRange");
                var errorMsg = string.Format(message, minValue, maxValue);
                return new ValidationResult(false, errorMsg);
            }
        }
    }
}
