/*
 * Resolves localized display names for language codes from app resources and supplies a
 * culture-aware name comparer. Both look up the resource provider through the service locator on
 * each access. When it cannot be resolved, names come back null and sorting uses the current
 * culture.
 */
using System.Linq;
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Globalization;
using WinRT;

namespace MiraLor.ViewModels.Translation
{
    public static class TranslateLanguageLocalizationHelper
    {
        private static IAppResourcesProvider AppResourcesProvider
        {
            get
            {
                try
                {
                    // Resolved on every access; any exception yields null instead of propagating.
                    return ServiceLocator.Current.GetInstance<IAppResourcesProvider>();
                }
                catch
                {
                    return null;
                }
            }
        }

        public static StringComparer NameComparer
        {
            get
            {
                var culture = AppResourcesProvider?.CultureInfo;
                // Case-insensitive comparer for the app culture, or the case-sensitive
                // current-culture comparer when no app culture is available.
                return culture != null ? StringComparer.Create(culture, true) : StringComparer.CurrentCulture;
            }
        }

        public static string GetDisplayName(string languageCode)
            => GetDisplayName(languageCode, out _);

        /// <summary>
        /// Tries two resource key prefixes for the lowercased code, and a hit counts as an exact
        /// match. Otherwise a code containing '-' retries with the part before it, so "zh-tw" looks
        /// up the "zh" keys and isExactMatch stays false.
        /// </summary>
        public static string GetDisplayName(string languageCode, out bool isExactMatch)
        {
            isExactMatch = false;

            var appResourcesProvider = AppResourcesProvider;
            if (string.IsNullOrWhiteSpace(languageCode) || appResourcesProvider == null)
            {
                return null;
            }

            languageCode = languageCode.ToLowerInvariant();
            var name = Lookup(appResourcesProvider, $"OSM_Language_{languageCode}")
                ?? Lookup(appResourcesProvider, $"LanguageNameLocalization_{languageCode}");
            if (name != null)
            {
                isExactMatch = true;
                return name;
            }

            // A dialect without dedicated resources falls back to its parent language.
            var parentLanguageCode = languageCode.Split('-')[0];
            if (parentLanguageCode == languageCode)
            {
                return null;
            }

            return Lookup(appResourcesProvider, $"OSM_Language_{parentLanguageCode}")
                ?? Lookup(appResourcesProvider, $"LanguageNameLocalization_{parentLanguageCode}");
        }

        private static string Lookup(IAppResourcesProvider appResourcesProvider, string resourceKey)
        {
            var resourceValue = appResourcesProvider.GetStringSafe(resourceKey);

            // Blank values count as missing, so the caller's next key is tried.
            if (!string.IsNullOrWhiteSpace(resourceValue))
            {
                return resourceValue;
            }

            return null;
        }
    }
}
