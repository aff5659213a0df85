/*
 * Loads WPF resource dictionaries of user-interface text from packed XAML URIs. It offers either
 * every listed language, each paired with its URI, or an English base merged under the
 * current-language dictionary. Both public methods go through LoadDictionaries, which loads the
 * given URIs in list order on every call.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Localization
{
    public class LocalizationDictionaries
    {
        readonly List<string> localizedUris;
        readonly List<string> mergedUris;

        public LocalizationDictionaries()
        {
            // Twenty per-language dictionaries in the localization assembly; GetAll returns them
            // in exactly this order, keyed by these exact strings.
            localizedUris = new List<string>
            {
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.ar-EG.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.bg-BG.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.cs-CZ.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.de-DE.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.en-US.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.es-ES.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.fr-FR.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.he-IL.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.hi-IN.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.it-IT.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.ja-JP.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.pl-PL.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.pt-BR.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.pt-PT.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.ru-RU.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.sv-SE.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.th-TH.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.zh-CN.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.tr-TR.xaml",
                "/OfficeSuite.Localization;component/Languages/GlobalResourceDictionary.kk-KZ.xaml"
            };
            // These two come from the main application assembly, not the localization one, and
            // their order sets lookup precedence in GetMerged.
            mergedUris = new List<string>
            {
                // Optimization: load English as default strings 
                "/OfficeSuite;component/languages/globalresourcedictionary.en-us.xaml",
                // Override with global current language dictionary only
                "/OfficeSuite;component/languages/globalresourcedictionary.xaml"
            };
        }

        /// <summary>Load all available langauge dictionaries</summary>
        public IEnumerable<KeyValuePair<string, ResourceDictionary>> GetAll()
        {
            return LoadDictionaries(localizedUris);
        }

        /// <summary>Load required language dictionaries only</summary>
        public ResourceDictionary GetMerged()
        {
            var dictionary = new ResourceDictionary();
            foreach (var entry in LoadDictionaries(mergedUris))
            {
                // WPF searches merged dictionaries from last to first, so a key present in both
                // takes the second dictionary's value, and a key missing from it falls back to
                // English.
                dictionary.MergedDictionaries.Add(entry.Value);
            }
            return dictionary;
        }

        private IEnumerable<KeyValuePair<string, ResourceDictionary>> LoadDictionaries(IEnumerable<string> uris)
        {
            var dictionaries = new List<KeyValuePair<string, ResourceDictionary>>();
            // The whole list is loaded before anything is returned, so one failing URI throws out
            // of the call and no dictionaries are returned at all.
            foreach (var uri in uris)
            {
                // The cast throws InvalidCastException if the XAML root is not a
                // ResourceDictionary; each call builds new instances and nothing is cached.
                var dictionary = (ResourceDictionary)Application.LoadComponent(new Uri(uri, UriKind.Relative));
                var item = new KeyValuePair<string, ResourceDictionary>(uri, dictionary);
                dictionaries.Add(item);
            }
            return dictionaries;
        }
    }
}
