/*
 * Backs a dialog where the user picks recognition languages from a fixed catalogue and saves the
 * choice to module settings. When the dialog opens, OnDialogOpened marks the languages named in
 * settings. If none of those names match, it marks the entry whose code equals the caller's code
 * or the UI culture. The select and unselect commands keep each item's IsSelected flag and the
 * SelectedLanguages collection in step, and they re-announce the two derived flags that bound
 * controls read, one of which turns false once three languages are chosen. Apply returns the
 * chosen names as the dialog result and then overwrites the stored list with them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Settings;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using Prism.Commands;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// An item's IsSelected flag and its presence in SelectedLanguages describe the same fact, and
    /// every method here changes the two together; a change to one without the other would leave
    /// checkboxes and the chosen list disagreeing.
    /// </summary>
    class SelectConvertLanguageDialogViewModel : DialogAware
    {
        /// <summary>
        /// Keeps the chosen items in the order they were picked, because Add appends; Apply saves
        /// the names in this same order.
        /// </summary>
        public ObservableCollection<ConvertLanguageViewModel> SelectedLanguages { get; } = new ObservableCollection<ConvertLanguageViewModel>();

        /// <summary>
        /// An instance initializer, so each dialog view model gets its own items and IsSelected
        /// state never carries over from an earlier dialog. Apply saves each item's Name, and
        /// OnDialogOpened matches stored strings against Name and culture names against
        /// LanguageCode. The culture codes written out here, such as "en-US" or "pt-BR", are all
        /// distinct; SingleOrDefault in OnDialogOpened would throw if two entries shared a code or
        /// a name.
        /// </summary>
        public ConvertLanguageViewModel[] AllLanguages { get; } = {
            new ConvertLanguageViewModel("Abkhaz"),
            new ConvertLanguageViewModel("Adyghe"),
            new ConvertLanguageViewModel("Afrikaans"),
            new ConvertLanguageViewModel("Agul"),
            new ConvertLanguageViewModel("Albanian"),
            new ConvertLanguageViewModel("Altaic"),
            new ConvertLanguageViewModel("Arabic", "Arabic (Saudi Arabia)", "ar-EG"),
            new ConvertLanguageViewModel("ArmenianEastern", "Armenian (Eastern)"),
            new ConvertLanguageViewModel("ArmenianGrabar", "Armenian (Grabar)"),
            new ConvertLanguageViewModel("ArmenianWestern", "Armenian (Western)"),
            new ConvertLanguageViewModel("Avar"),
            new ConvertLanguageViewModel("Aymara"),
            new ConvertLanguageViewModel("AzeriCyrillic", "Azerbaijani (Cyrillic)"),
            new ConvertLanguageViewModel("AzeriLatin", "Azerbaijani (Latin)"),
            new ConvertLanguageViewModel("Bashkir"),
            new ConvertLanguageViewModel("Basque"),
            new ConvertLanguageViewModel("Belarusian", "Belarussian"),
            new ConvertLanguageViewModel("Bemba"),
            new ConvertLanguageViewModel("Blackfoot"),
            new ConvertLanguageViewModel("Breton"),
            new ConvertLanguageViewModel("Bugotu"),
            new ConvertLanguageViewModel("Bulgarian", languageCode: "bg-BG"),
            new ConvertLanguageViewModel("Buryat"),
            new ConvertLanguageViewModel("Catalan"),
            new ConvertLanguageViewModel("Chamorro"),
            new ConvertLanguageViewModel("Chechen"),
            new ConvertLanguageViewModel("ChinesePRC", "Chinese Simplified", "zh-CN"),
            new ConvertLanguageViewModel("ChineseTaiwan", "Chinese Traditional"),
            new ConvertLanguageViewModel("Chukcha"),
            new ConvertLanguageViewModel("Chuvash"),
            new ConvertLanguageViewModel("CMC7", "For MICR CMC-7 text type"),
            new ConvertLanguageViewModel("Corsican"),
            new ConvertLanguageViewModel("CrimeanTatar", "Crimean Tatar"),
            new ConvertLanguageViewModel("Croatian"),
            new ConvertLanguageViewModel("Crow"),
            new ConvertLanguageViewModel("Czech", languageCode: "cs-CZ"),
            new ConvertLanguageViewModel("Danish"),
            new ConvertLanguageViewModel("Dargwa"),
            new ConvertLanguageViewModel("Digits", "Numbers"),
            new ConvertLanguageViewModel("Dungan"),
            new ConvertLanguageViewModel("Dutch", "Dutch (Netherlands)"),
            new ConvertLanguageViewModel("DutchBelgian", "Dutch (Belgium)"),
            new ConvertLanguageViewModel("E13B", "For MICR (E-13B) text type"),
            new ConvertLanguageViewModel("English", languageCode: "en-US"),
            new ConvertLanguageViewModel("EskimoCyrillic", "Eskimo (Cyrillic)"),
            new ConvertLanguageViewModel("EskimoLatin", "Eskimo (Latin)"),
            new ConvertLanguageViewModel("Esperanto"),
            new ConvertLanguageViewModel("Estonian"),
            new ConvertLanguageViewModel("Even"),
            new ConvertLanguageViewModel("Evenki"),
            new ConvertLanguageViewModel("Farsi"),
            new ConvertLanguageViewModel("Faeroese"),
            new ConvertLanguageViewModel("Fijian"),
            new ConvertLanguageViewModel("Finnish"),
            new ConvertLanguageViewModel("French", languageCode: "fr-FR"),
            new ConvertLanguageViewModel("Frisian"),
            new ConvertLanguageViewModel("Friulian"),
            new ConvertLanguageViewModel("GaelicScottish", "Scottish Gaelic"),
            new ConvertLanguageViewModel("Gagauz"),
            new ConvertLanguageViewModel("Galician"),
            new ConvertLanguageViewModel("Ganda"),
            new ConvertLanguageViewModel("German", languageCode: "de-DE"),
            new ConvertLanguageViewModel("GermanLuxembourg", "German (Luxembourg)"),
            new ConvertLanguageViewModel("GermanNewSpelling", "German (new spelling)"),
            new ConvertLanguageViewModel("Greek"),
            new ConvertLanguageViewModel("Guarani"),
            new ConvertLanguageViewModel("Hani"),
            new ConvertLanguageViewModel("Hausa"),
            new ConvertLanguageViewModel("Hawaiian"),
            new ConvertLanguageViewModel("Hebrew", languageCode: "he-IL"),
            new ConvertLanguageViewModel("Hungarian"),
            new ConvertLanguageViewModel("Icelandic"),
            new ConvertLanguageViewModel("Ido"),
            new ConvertLanguageViewModel("Indonesian"),
            new ConvertLanguageViewModel("Ingush"),
            new ConvertLanguageViewModel("Interlingua"),
            new ConvertLanguageViewModel("Irish"),
            new ConvertLanguageViewModel("Italian", languageCode: "it-IT"),
            new ConvertLanguageViewModel("Japanese", languageCode: "ja-JP"),
            new ConvertLanguageViewModel("Kabardian"),
            new ConvertLanguageViewModel("Kalmyk"),
            new ConvertLanguageViewModel("KarachayBalkar", "Karachay-Balkar"),
            new ConvertLanguageViewModel("Karakalpak"),
            new ConvertLanguageViewModel("Kasub"),
            new ConvertLanguageViewModel("Kawa"),
            new ConvertLanguageViewModel("Kazakh"),
            new ConvertLanguageViewModel("Khakas"),
            new ConvertLanguageViewModel("Khanty"),
            new ConvertLanguageViewModel("Kikuyu"),
            new ConvertLanguageViewModel("Kirghiz"),
            new ConvertLanguageViewModel("Kongo"),
            new ConvertLanguageViewModel("Korean"),
            new ConvertLanguageViewModel("KoreanHangul", "Korean (Hangul)"),
            new ConvertLanguageViewModel("Koryak"),
            new ConvertLanguageViewModel("Kpelle"),
            new ConvertLanguageViewModel("Kumyk"),
            new ConvertLanguageViewModel("Kurdish"),
            new ConvertLanguageViewModel("Lak"),
            new ConvertLanguageViewModel("Lappish", "Sami (Lappish)"),
            new ConvertLanguageViewModel("Latin"),
            new ConvertLanguageViewModel("Latvian"),
            new ConvertLanguageViewModel("LatvianGothic", "Latvian language written in Gothic script"),
            new ConvertLanguageViewModel("Lezgin"),
            new ConvertLanguageViewModel("Lithuanian"),
            new ConvertLanguageViewModel("Luba"),
            new ConvertLanguageViewModel("Macedonian"),
            new ConvertLanguageViewModel("Malagasy"),
            new ConvertLanguageViewModel("Malay"),
            new ConvertLanguageViewModel("Malinke"),
            new ConvertLanguageViewModel("Maltese"),
            new ConvertLanguageViewModel("Mansi"),
            new ConvertLanguageViewModel("Maori"),
            new ConvertLanguageViewModel("Mari"),
            new ConvertLanguageViewModel("Maya"),
            new ConvertLanguageViewModel("Miao"),
            new ConvertLanguageViewModel("Minangkabau"),
            new ConvertLanguageViewModel("Mohawk"),
            new ConvertLanguageViewModel("Mongol"),
            new ConvertLanguageViewModel("Mordvin"),
            new ConvertLanguageViewModel("Nahuatl"),
            new ConvertLanguageViewModel("Nenets"),
            new ConvertLanguageViewModel("Nivkh"),
            new ConvertLanguageViewModel("Nogay"),
            new ConvertLanguageViewModel("Norwegian", "NorwegianNynorsk + NorwegianBokmal"),
            new ConvertLanguageViewModel("NorwegianBokmal", "Norwegian (Bokmal)"),
            new ConvertLanguageViewModel("NorwegianNynorsk", "Norwegian (Nynorsk)"),
            new ConvertLanguageViewModel("Nyanja"),
            new ConvertLanguageViewModel("Occidental"),
            new ConvertLanguageViewModel("Ojibway"),
            new ConvertLanguageViewModel("OldEnglish", "Old English"),
            new ConvertLanguageViewModel("OldFrench", "Old French"),
            new ConvertLanguageViewModel("OldGerman", "Old German"),
            new ConvertLanguageViewModel("OldItalian", "Old Italian"),
            new ConvertLanguageViewModel("OldSlavonic", "Old Slavonic"),
            new ConvertLanguageViewModel("OldSpanish", "Old Spanish"),
            new ConvertLanguageViewModel("Ossetian"),
            new ConvertLanguageViewModel("Papiamento"),
            new ConvertLanguageViewModel("PidginEnglish", "Tok Pisin"),
            new ConvertLanguageViewModel("Polish", languageCode: "pl-PL"),
            new ConvertLanguageViewModel("PortugueseBrazilian", "Portuguese (Brazil)", "pt-BR"),
            new ConvertLanguageViewModel("PortugueseStandard", "Portuguese (Portugal)", "pt-PT"),
            new ConvertLanguageViewModel("Provencal"),
            new ConvertLanguageViewModel("Quechua"),
            new ConvertLanguageViewModel("RhaetoRomanic", "Rhaeto-Romanic"),
            new ConvertLanguageViewModel("Romanian"),
            new ConvertLanguageViewModel("RomanianMoldavia", "Romanian (Moldavia)"),
            new ConvertLanguageViewModel("Romany"),
            new ConvertLanguageViewModel("Ruanda"),
            new ConvertLanguageViewModel("Rundi"),
            new ConvertLanguageViewModel("RussianOldSpelling", "Russian (old spelling)"),
            new ConvertLanguageViewModel("Russian", languageCode: "ru-RU"),
            new ConvertLanguageViewModel("Samoan"),
            new ConvertLanguageViewModel("Selkup"),
            new ConvertLanguageViewModel("SerbianCyrillic", "Serbian (Cyrillic)"),
            new ConvertLanguageViewModel("SerbianLatin", "Serbian (Latin)"),
            new ConvertLanguageViewModel("Shona"),
            new ConvertLanguageViewModel("SiouxDakota", "Sioux (Dakota)"),
            new ConvertLanguageViewModel("Slovak"),
            new ConvertLanguageViewModel("Slovenian"),
            new ConvertLanguageViewModel("Somali"),
            new ConvertLanguageViewModel("Sorbian"),
            new ConvertLanguageViewModel("Sotho"),
            new ConvertLanguageViewModel("Spanish", languageCode: "es-ES"),
            new ConvertLanguageViewModel("Sunda"),
            new ConvertLanguageViewModel("Swahili"),
            new ConvertLanguageViewModel("Swazi"),
            new ConvertLanguageViewModel("Swedish", languageCode: "sv-SE"),
            new ConvertLanguageViewModel("Tabassaran"),
            new ConvertLanguageViewModel("Tagalog"),
            new ConvertLanguageViewModel("Tahitian"),
            new ConvertLanguageViewModel("Tajik"),
            new ConvertLanguageViewModel("Tatar"),
            new ConvertLanguageViewModel("Thai", languageCode: "th-TH"),
            new ConvertLanguageViewModel("Jingpo"),
            new ConvertLanguageViewModel("Tongan"),
            new ConvertLanguageViewModel("Tswana"),
            new ConvertLanguageViewModel("Tun"),
            new ConvertLanguageViewModel("Turkish"),
            new ConvertLanguageViewModel("Turkmen"),
            new ConvertLanguageViewModel("Tuvan"),
            new ConvertLanguageViewModel("Udmurt"),
            new ConvertLanguageViewModel("UighurCyrillic", "Uighur (Cyrillic)"),
            new ConvertLanguageViewModel("UighurLatin", "Uighur (Latin)"),
            new ConvertLanguageViewModel("Ukrainian"),
            new ConvertLanguageViewModel("UzbekCyrillic", "Uzbek (Cyrillic)"),
            new ConvertLanguageViewModel("UzbekLatin", "Uzbek (Latin)"),
            new ConvertLanguageViewModel("Vietnamese"),
            new ConvertLanguageViewModel("Visayan", "Cebuano"),
            new ConvertLanguageViewModel("Welsh"),
            new ConvertLanguageViewModel("Wolof"),
            new ConvertLanguageViewModel("Xhosa"),
            new ConvertLanguageViewModel("Yakut"),
            new ConvertLanguageViewModel("Yiddish"),
            new ConvertLanguageViewModel("Zapotec"),
            new ConvertLanguageViewModel("Zulu")
        };

        /// <summary>
        /// The commands are built once; the two language commands receive the catalogue item that
        /// was clicked as their parameter.
        /// </summary>
        public SelectConvertLanguageDialogViewModel()
        {
            SelectLanguageCommand = new DelegateCommand<ConvertLanguageViewModel>(SelectLanguage);
            UnSelectLanguageCommand = new DelegateCommand<ConvertLanguageViewModel>(UnSelectLanguage);
            ApplyCommand = new DelegateCommand(Apply);
        }

        /// <summary>
        /// Chooses the starting selection in two tiers. Stored names come first, and only if none
        /// of them matches a catalogue Name does the culture fallback run. Example: settings hold
        /// one unknown name, the parameters carry no code, and the UI culture is "fr-FR"; the loop
        /// adds nothing, so the fallback runs and French becomes the only selection.
        /// </summary>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Read-only view of the module settings; the list holds the Name strings that Apply
            // wrote on an earlier run.
            var convertLanguages = OfficeSuiteConfiguration.Module.ReadOnly.PDFApp.ConvertLanguages;
            foreach (string languageName in convertLanguages)
            {
                // The comparison is exact and case-sensitive (string ==), so a stored name that
                // differs only in case is skipped, as is any name the catalogue no longer
                // contains.
                ConvertLanguageViewModel language = AllLanguages.SingleOrDefault(l => l.Name == languageName);
                if (language != null)
                {
                    language.IsSelected = true;
                    SelectedLanguages.Add(language);
                }
            }
            // Reached when settings are empty or hold only unknown names, including after the user
            // applied an empty selection.
            if (!SelectedLanguages.Any())
            {
                // A caller may pass another parameter type or none at all; the as-cast then gives
                // null and the code falls through to the UI culture.
                SelectConvertLanguageDialogParameters selectParameters = parameters as SelectConvertLanguageDialogParameters;
                string currentLanguageCode = selectParameters?.CurrentLanguageCode;
                if (string.IsNullOrEmpty(currentLanguageCode))
                {
                    // The thread's UI culture name has the form "de-DE", which is the same format
                    // as the codes in the catalogue.
                    currentLanguageCode = Thread.CurrentThread.CurrentUICulture.Name;
                }
                
                // Only an exact culture name matches: "de-DE" picks German, while "de-AT" finds
                // nothing and the dialog opens with no selection.
                ConvertLanguageViewModel language = AllLanguages.SingleOrDefault(l => l.LanguageCode == currentLanguageCode);
                if (language != null)
                {
                    language.IsSelected = true;
                    SelectedLanguages.Add(language);
                }
            }
        }

        
        /// <summary>
        /// Computed on each read; bound controls learn of changes only through the
        /// RaisePropertyChanged calls in the select and unselect handlers.
        /// </summary>
        public bool HasSelectedLanguages => SelectedLanguages.Any();

        /// <summary>
        /// Example: with two languages chosen this is true, and choosing a third makes it false.
        /// The flag is only reported; SelectLanguage does not read it before adding.
        /// </summary>
        public bool CanSelectLanguage => SelectedLanguages.Count < 3;

        public DelegateCommand<ConvertLanguageViewModel> SelectLanguageCommand { get; }
        /// <summary>
        /// Works as a toggle: a chosen item is removed, and an unchosen one is appended to the end.
        /// One command can therefore serve as both check and uncheck for an entry in the list.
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
            // Both derived flags depend on the collection's contents, so each change has to be
            // announced for bound controls to refresh.
            RaisePropertyChanged(nameof(HasSelectedLanguages));
            RaisePropertyChanged(nameof(CanSelectLanguage));
        }
        
        public DelegateCommand<ConvertLanguageViewModel> UnSelectLanguageCommand { get; }
        /// <summary>
        /// Always leaves the item unchosen; if it was not in the collection, Remove just returns
        /// false and the flags are still re-announced.
        /// </summary>
        private void UnSelectLanguage(ConvertLanguageViewModel language)
        {
            language.IsSelected = false;
            SelectedLanguages.Remove(language);
            RaisePropertyChanged(nameof(HasSelectedLanguages));
            RaisePropertyChanged(nameof(CanSelectLanguage));
        }
        
        public ICommand ApplyCommand { get; }
        private void Apply()
        {
            // The names are copied into a new list before the close request, so the dialog result
            // and the saved settings get the same snapshot in selection order.
            var selectedLanguages = SelectedLanguages.Select(l => l.Name).ToList();
            // The caller gets the names through the dialog result; an empty selection gives an
            // empty list.
            RaiseRequestClose(new SelectConvertLanguageDialogResult(selectedLanguages));
            // The callback edits the module settings it is given. Clear followed by Add replaces
            // the stored list outright, so languages that were unchecked are dropped; an empty
            // list makes the next OnDialogOpened fall back to the culture code.
            OfficeSuiteConfiguration.Module.Open(moduleSettings =>
            {
                moduleSettings.PDFApp.ConvertLanguages.Clear();
                selectedLanguages.ForEach(language =>
                {
                    moduleSettings.PDFApp.ConvertLanguages.Add(language);
                });
            });
        }
    }
}
