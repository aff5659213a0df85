/*
 * Holds the list of OCR languages a dialog offers and tracks which ones the user has picked. When
 * the dialog opens, the picks saved in settings are restored by matching stored names. If none of
 * them match, one language is chosen from the user's interface language or from the thread's UI
 * culture. The select and unselect commands keep each entry's IsSelected flag and the
 * SelectedLanguages collection in step, then announce the two derived flags the view binds to.
 * SaveSelectedLanguages writes the picked names back to settings, and OCROptionsDialogViewModel
 * calls it only after its page checks pass.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Localization;
using Prism.Commands;
using PDFCommon.Utils;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace PDFCommon.ViewModels
{
    public class LanguagesBaseViewModel : DialogAware
    {
        /// <summary>
        /// Supplies the user's chosen interface language. It is read only in OnDialogOpened, as the
        /// first fallback when no saved OCR language matches.
        /// </summary>
        private readonly IUILanguageStore languageStore;

        /// <summary>
        /// The property initializer builds this catalogue once per instance, so each dialog gets
        /// fresh entries and IsSelected flags from one dialog do not carry into another. Saved
        /// settings are matched against Name and the culture fallback against DisplayName, so
        /// renaming an entry changes which saved picks and which cultures still find it.
        /// </summary>
        public ConvertLanguageViewModel[] AllLanguages { get; } = new ConvertLanguageViewModel[]
        {
            new("Afrikaans","Afrikaans","afr"),
            new("Amharic", "Amharic", "amh"),
            new("Assamese", "Assamese", "asm"),
            new("Azerbaijani", "Azerbaijani", "aze"),
            new("Azerbaijani - Cyrilic", "Azerbaijani - Cyrilic", "aze_cyrl"),
            new("Belarusian", "Belarusian", "bel"),
            new("Bengali", "Bengali", "ben"),
            new("Tibetan", "Tibetan", "bod"),
            new("Bosnian", "Bosnian", "bos"),
            new("Breton", "Breton", "bre"),
            new("Bulgarian", "Bulgarian", "bul"),
            new("Catalan; Valencian", "Catalan; Valencian", "cat"),
            new("Cebuano", "Cebuano", "ceb"),
            new("Czech", "Czech", "ces"),
            new("Chinese - Simplified", "Chinese - Simplified", "chi_sim"),
            new("Chinese - Traditional", "Chinese - Traditional", "chi_tra"),
            new("Cherokee", "Cherokee", "chr"),
            new("Corsican", "Corsican", "cos"),
            new("Welsh", "Welsh", "cym"),
            new("Danish", "Danish", "dan"),
            new("German", "German", "deu"),
            new("Dzongkha", "Dzongkha", "dzo"),
            new("Greek, Modern (1453-)", "Greek, Modern (1453-)", "ell"),
            new("English", "English", "eng"),
            new("English, Middle (1100-1500)", "English, Middle (1100-1500)", "enm"),
            new("Esperanto", "Esperanto", "epo"),
            new("Math / equation detection module", "Math / equation detection module", "equ"),
            new("Estonian", "Estonian", "est"),
            new("Basque", "Basque", "eus"),
            new("Faroese", "Faroese", "fao"),
            new("Filipino (old - Tagalog)", "Filipino (old - Tagalog)", "fil"),
            new("Finnish", "Finnish", "fin"),
            new("French", "French", "fra"),
            new("French, Middle (ca.1400-1600)", "French, Middle (ca.1400-1600)", "frm"),
            new("Western Frisian", "Western Frisian", "fry"),
            new("Scottish Gaelic", "Scottish Gaelic", "gla"),
            new("Irish", "Irish", "gle"),
            new("Galician", "Galician", "glg"),
            new("Greek, Ancient (to 1453) (contrib)", "Greek, Ancient (to 1453) (contrib)", "grc"),
            new("Gujarati", "Gujarati", "guj"),
            new("Haitian; Haitian Creole", "Haitian; Haitian Creole", "hat"),
            new("Hindi", "Hindi", "hin"),
            new("Croatian", "Croatian", "hrv"),
            new("Hungarian", "Hungarian", "hun"),
            new("Armenian", "Armenian", "hye"),
            new("Inuktitut", "Inuktitut", "iku"),
            new("Indonesian", "Indonesian", "ind"),
            new("Icelandic", "Icelandic", "isl"),
            new("Italian", "Italian", "ita"),
            new("Italian - Old", "Italian - Old", "ita_old"),
            new("Javanese", "Javanese", "jav"),
            new("Japanese", "Japanese", "jpn"),
            new("Kannada", "Kannada", "kan"),
            new("Georgian", "Georgian", "kat"),
            new("Georgian - Old", "Georgian - Old", "kat_old"),
            new("Kazakh", "Kazakh", "kaz"),
            new("Central Khmer", "Central Khmer", "khm"),
            new("Kirghiz; Kyrgyz", "Kirghiz; Kyrgyz", "kir"),
            new("Kurmanji (Kurdish - Latin Script)", "Kurmanji (Kurdish - Latin Script)", "kmr"),
            new("Korean", "Korean", "kor"),
            new("Korean (vertical)", "Korean (vertical)", "kor_vert"),
            new("Lao", "Lao", "lao"),
            new("Latin", "Latin", "lat"),
            new("Latvian", "Latvian", "lav"),
            new("Lithuanian", "Lithuanian", "lit"),
            new("Luxembourgish", "Luxembourgish", "ltz"),
            new("Malayalam", "Malayalam", "mal"),
            new("Marathi", "Marathi", "mar"),
            new("Macedonian", "Macedonian", "mkd"),
            new("Maltese", "Maltese", "mlt"),
            new("Mongolian", "Mongolian", "mon"),
            new("Maori", "Maori", "mri"),
            new("Malay", "Malay", "msa"),
            new("Burmese", "Burmese", "mya"),
            new("Nepali", "Nepali", "nep"),
            new("Dutch; Flemish", "Dutch; Flemish", "nld"),
            new("Norwegian", "Norwegian", "nor"),
            new("Occitan (post 1500)", "Occitan (post 1500)", "oci"),
            new("Oriya", "Oriya", "ori"),
            new("Orientation and script detection module", "Orientation and script detection module", "osd"),
            new("Polish", "Polish", "pol"),
            new("Portuguese", "Portuguese", "por"),
            new("Quechua", "Quechua", "que"),
            new("Romanian; Moldavian; Moldovan", "Romanian; Moldavian; Moldovan", "ron"),
            new("Russian", "Russian", "rus"),
            new("Sanskrit", "Sanskrit", "san"),
            new("Sinhala; Sinhalese", "Sinhala; Sinhalese", "sin"),
            new("Slovak", "Slovak", "slk"),
            new("Slovak - Fraktur (contrib)", "Slovak - Fraktur (contrib)", "slk_frak"),
            new("Slovenian", "Slovenian", "slv"),
            new("Spanish; Castilian", "Spanish; Castilian", "spa"),
            new("Spanish; Castilian - Old", "Spanish; Castilian - Old", "spa_old"),
            new("Albanian", "Albanian", "sqi"),
            new("Serbian", "Serbian", "srp"),
            new("Serbian - Latin", "Serbian - Latin", "srp_latn"),
            new("Sundanese", "Sundanese", "sun"),
            new("Swahili", "Swahili", "swa"),
            new("Swedish", "Swedish", "swe"),
            new("Syriac", "Syriac", "syr"),
            new("Tamil", "Tamil", "tam"),
            new("Tatar", "Tatar", "tat"),
            new("Telugu", "Telugu", "tel"),
            new("Tajik", "Tajik", "tgk"),
            new("Thai", "Thai", "tha"),
            new("Tigrinya", "Tigrinya", "tir"),
            new("Tonga", "Tonga", "ton"),
            new("Turkish", "Turkish", "tur"),
            new("Ukrainian", "Ukrainian", "ukr"),
            new("Uzbek", "Uzbek", "uzb"),
            new("Uzbek - Cyrilic", "Uzbek - Cyrilic", "uzb_cyrl"),
            new("Vietnamese", "Vietnamese", "vie"),
            new("Yiddish", "Yiddish", "yid"),
            new("Yoruba", "Yoruba", "yor"),
        };

        public LanguagesBaseViewModel(IUILanguageStore languageStore)
        {
            this.languageStore = languageStore;
            // Starts empty and is filled by OnDialogOpened; its order is the order in which picks
            // are saved and passed on as codes.
            SelectedLanguages = new ObservableCollection<ConvertLanguageViewModel>();
            SelectLanguageCommand = new DelegateCommand<ConvertLanguageViewModel>(SelectLanguage);
            UnSelectLanguageCommand = new DelegateCommand<ConvertLanguageViewModel>(UnSelectLanguage);
        }

        public ObservableCollection<ConvertLanguageViewModel> SelectedLanguages { get; }

        public bool HasSelectedLanguages => SelectedLanguages.Any();

        /// <summary>
        /// A bindable cap: it is true with 0, 1 or 2 picks and false from 3 picks on.
        /// </summary>
        public bool CanSelectLanguage => SelectedLanguages.Count < 3;

        public override void OnDialogOpened(IDialogParameters dialogParams)
        {
            // Restores saved picks in their stored order; names that have no entry in AllLanguages
            // are skipped without notice.
            foreach (string languageName in SettingsHelper.OCRLanguages)
            {
                var language = AllLanguages.FirstOrDefault(l => l.Name == languageName);
                if (language != null)
                {
                    language.IsSelected = true;
                    SelectedLanguages.Add(language);
                }
            }

            // This fallback runs only when nothing saved matched; an empty LangCode from the store
            // falls through to the thread's UI culture name.
            if (!SelectedLanguages.Any())
            {
                string userLanguage = languageStore.GetLanguage().LangCode;
                if (string.IsNullOrEmpty(userLanguage))
                    userLanguage = Thread.CurrentThread.CurrentUICulture.Name;
                // The English name is cut at its first " (", so "de-DE" gives "German (Germany)"
                // and then "German", which matches the German entry. A name with no parenthesised
                // part is kept whole.
                string systemLanguage = CultureInfo.GetCultureInfo(userLanguage)?.EnglishName;
                int index = systemLanguage.IndexOf(" (");
                // Testing index > 0 rather than >= 0 means a name that starts with " (" is not cut
                // down to an empty string.
                if (index > 0)
                    systemLanguage = systemLanguage.Substring(0, index);

                // SingleOrDefault throws if two entries share a display name, so DisplayName
                // values must stay distinct. A culture whose English name matches no entry leaves
                // nothing selected.
                var language = AllLanguages.SingleOrDefault(l => systemLanguage == l.DisplayName);
                if (language != null)
                {
                    language.IsSelected = true;
                    SelectedLanguages.Add(language);
                }
            }
        }

        public DelegateCommand<ConvertLanguageViewModel> SelectLanguageCommand { get; }

        /// <summary>
        /// Toggles the entry: a picked entry is removed and any other is appended. The flag and the
        /// collection change together, so each row's check state agrees with the list.
        /// </summary>
        private void SelectLanguage(ConvertLanguageViewModel language)
        {
            if (language.IsSelected)
            {
                language.IsSelected = false;
                SelectedLanguages.Remove(language);
            }
            else
            {
                language.IsSelected = true;
                SelectedLanguages.Add(language);
            }
            // Both flags are computed from the collection and have no setters, so they are
            // announced by hand after every change.
            RaisePropertyChanged(nameof(HasSelectedLanguages));
            RaisePropertyChanged(nameof(CanSelectLanguage));
        }

        public DelegateCommand<ConvertLanguageViewModel> UnSelectLanguageCommand { get; }

        /// <summary>
        /// Always clears the flag. Remove on an entry that is not in the collection changes
        /// nothing, so a repeated call is harmless.
        /// </summary>
        private void UnSelectLanguage(ConvertLanguageViewModel language)
        {
            language.IsSelected = false;
            SelectedLanguages.Remove(language);

            RaisePropertyChanged(nameof(HasSelectedLanguages));
            RaisePropertyChanged(nameof(CanSelectLanguage));
        }

        public void SaveSelectedLanguages()
        {
            // Stores Name values, the same key OnDialogOpened matches on, so a saved list maps
            // back to the same entries in the same order.
            SettingsHelper.OCRLanguages = SelectedLanguages.Select(l => l.Name);
        }
    }
}
