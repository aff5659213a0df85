/*
 * Returns the localized name of a language, falling back to the CultureInfo display name when the
 * descriptor has none; an unknown code then makes CultureInfo throw.
 */
namespace MiraLor.ViewModels.ProofingOptions
{
    using System.Globalization;
    using MiraLor.Descriptors;

    public static class LanguageLocalizationHelper
    {
        public static string GetDisplayName(string languageCode)
        {
            string localizedName = LanguageNameLocalizationDescriptor.GetLanguageName(languageCode);

            if (string.IsNullOrEmpty(localizedName))
            {
                return new CultureInfo(languageCode).DisplayName;
            }

            return localizedName;
        }
    }
}
