/*
 * Wraps a localized message in a ValidationResult; with a null service, the result's message is
 * null.
 */
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System.ComponentModel.DataAnnotations;

public static class LocalizationServiceExtensions
{
    public static ValidationResult CreateValidationError(this ILocalizationService localizationService, string lstrError)
    {
        return new ValidationResult(localizationService?.Localize(lstrError));
    }
}
