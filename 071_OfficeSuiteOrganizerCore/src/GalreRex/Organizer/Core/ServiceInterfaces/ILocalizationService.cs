/*
 * Looks up localized text by key and exposes the active language and culture.
 */
using System.Globalization;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface ILocalizationService
    {
        string LanguageCode { get; }
        CultureInfo CultureInfo { get; }

        string Localize(string key);
    }
}
