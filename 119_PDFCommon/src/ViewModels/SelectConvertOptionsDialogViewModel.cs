/*
 * Backs the convert options dialog, where the user turns text recognition on or off and picks
 * recognition languages from a fixed catalogue; on Apply the dialog closes with a
 * ConvertOptionsResult. OnDialogOpened must run first, since it stores the page count, builds
 * ApplyCommand and preselects languages from the saved settings or, failing that, from the UI
 * language. SelectedLanguages and each entry's IsSelected flag are kept in step by every add and
 * remove. Apply refuses recognition on documents over 100 pages, and after closing with
 * recognition on it writes the chosen names back to the settings so the next opening starts from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using QuareFen;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Commands;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using MiraLor.Localization;
using MiraLor.Settings;
using OfficeSuite.Localization;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// The toggling commands are built in the constructor; ApplyCommand waits for the dialog
    /// parameters because it needs their feature id.
    /// </summary>
    internal class SelectConvertOptionsDialogViewModel : DialogAware
    {
        /// <summary>
        /// Consulted only when no saved language matches a catalogue entry.
        /// </summary>
        private readonly IUILanguageStore languageStore;
        /// <summary>
        /// Copied from the dialog parameters and compared with the 100-page limit in Apply.
        /// </summary>
        private int numberOfPages;
        /// <summary>
        /// Starts at the enum's default, Disabled, so recognition is off until the user changes it.
        /// </summary>
        private OcrOptions ocrOptions;

        /// <summary>
        /// Chosen languages in the order they were added; Apply returns and saves them in this
        /// order.
        /// </summary>
        public ObservableCollection<ConvertLanguageViewModel> SelectedLanguages { get; } = new ObservableCollection<ConvertLanguageViewModel>();

        /// <summary>
        /// An instance array, so the IsSelected flags start cleared in each new view model. Names
        /// are what get matched against and written to the settings, and only entries given a
        /// language code can be found by the UI-language fallback in OnDialogOpened.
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
            new ConvertLanguageViewModel("Zulu"),
        };

        /// <summary>
        /// The store is kept for the fallback in OnDialogOpened; both toggling commands exist
        /// before the view binds to them.
        /// </summary>
        public SelectConvertOptionsDialogViewModel(IUILanguageStore languageStore)
        {
            this.languageStore = languageStore;
            this.SelectLanguageCommand = new DelegateCommand<ConvertLanguageViewModel>(this.SelectLanguage);
            this.UnSelectLanguageCommand = new DelegateCommand<ConvertLanguageViewModel>(this.UnSelectLanguage);
        }

        public override void OnDialogOpened(IDialogParameters dialogParams)
        {
            // Throws InvalidCastException if the dialog is opened with any other parameter type.
            SelectConvertOptionsDialogParameters parameters = (SelectConvertOptionsDialogParameters)dialogParams;

            this.numberOfPages = parameters.NumberOfPages;

            // ApplyCommand is set only here, so it is null until the dialog has been opened. Apply
            // is wrapped together with the feature id from the parameters.
            this.ApplyCommand = new PremiumFeatureCommand(
                new DelegateCommand(this.Apply),
                parameters.FeatureId);

            // Restores the last saved choice in its saved order. Saved names that are not in the
            // catalogue are skipped.
            foreach (var languageName in OfficeSuiteConfiguration.Module.ReadOnly.PDFApp.ConvertLanguages)
            {
                // SingleOrDefault throws if two catalogue entries share a name and returns null
                // when none matches.
                ConvertLanguageViewModel language = this.AllLanguages.SingleOrDefault(l => l.Name == languageName);
                if (language != null)
                {
                    language.IsSelected = true;
                    this.SelectedLanguages.Add(language);
                }
            }

            // Fallback when nothing saved was usable: preselect the entry whose language code
            // equals the UI language.
            if (!this.SelectedLanguages.Any())
            {
                string currentLanguageCode = this.languageStore.GetLanguage().LangCode;
                // An empty code from the store falls back to the thread's UI culture name.
                if (string.IsNullOrEmpty(currentLanguageCode))
                {
                    currentLanguageCode = Thread.CurrentThread.CurrentUICulture.Name;
                }

                // The comparison is exact, so a UI language of pt-BR preselects
                // PortugueseBrazilian, while de-AT matches nothing and leaves the list empty.
                ConvertLanguageViewModel language = this.AllLanguages.SingleOrDefault(l => l.LanguageCode == currentLanguageCode);
                if (language != null)
                {
                    language.IsSelected = true;
                    this.SelectedLanguages.Add(language);
                }
            }
        }

        /// <summary>
        /// Bound to the recognition choice; Apply reads it to decide whether recognition is on.
        /// </summary>
        public OcrOptions OcrOptions
        {
            get
            {
                return this.ocrOptions;
            }

            set
            {
                SetProperty(ref this.ocrOptions, value);
            }
        }

        /// <summary>
        /// Computed from the collection, so bindings see a new value only when the select and
        /// unselect handlers raise its change.
        /// </summary>
        public bool HasSelectedLanguages
        {
            get
            {
                return this.SelectedLanguages.Any();
            }
        }

        public bool CanSelectLanguage
        {
            get
            {
                // With 2 languages chosen this is true, and with 3 it turns false. SelectLanguage
                // does not read this property; it only reports the count.
                return this.SelectedLanguages.Count < 3;
            }
        }

        /// <summary>
        /// Executed by the dialog's combo box with the picked entry.
        /// </summary>
        public DelegateCommand<ConvertLanguageViewModel> SelectLanguageCommand { get; }

        /// <summary>
        /// Toggles rather than adds: a language that is already chosen is removed, and any other is
        /// appended at the end of SelectedLanguages, which fixes its place in the result.
        /// </summary>
        private void SelectLanguage(ConvertLanguageViewModel language)
        {
            if (language.IsSelected)
            {
                language.IsSelected = false;
                this.SelectedLanguages.Remove(language);
            }
            else
            {
                language.IsSelected = true;
                this.SelectedLanguages.Add(language);
            }

            // Both derived properties are announced here because they have no backing field that
            // could raise changes of its own.
            this.RaisePropertyChanged(nameof(this.HasSelectedLanguages));
            this.RaisePropertyChanged(nameof(this.CanSelectLanguage));
        }

        /// <summary>
        /// Removes only; unlike SelectLanguageCommand it never adds.
        /// </summary>
        public DelegateCommand<ConvertLanguageViewModel> UnSelectLanguageCommand { get; }

        /// <summary>
        /// Removing an entry that is not in the collection leaves the collection unchanged; the
        /// flag is still cleared and both properties are still announced.
        /// </summary>
        private void UnSelectLanguage(ConvertLanguageViewModel language)
        {
            language.IsSelected = false;
            this.SelectedLanguages.Remove(language);

            this.RaisePropertyChanged(nameof(this.HasSelectedLanguages));
            this.RaisePropertyChanged(nameof(this.CanSelectLanguage));
        }

        public ICommand ApplyCommand { get; private set; }

        /// <summary>
        /// Builds the result and asks for the dialog to close; the settings are written only after
        /// the close request.
        /// </summary>
        private void Apply()
        {
            // Any value other than Enabled counts as off.
            bool ocrEnabled = this.OcrOptions == OcrOptions.Enabled;

            // Only recognition is limited. With recognition on, 101 pages shows a message and
            // returns with the dialog still open, while 100 pages passes; 500 pages with
            // recognition off also passes.
            if (ocrEnabled && this.numberOfPages > 100)
            {
                // Both texts come from localization keys, shown in an information box with only an
                // OK button.
                GaldeTix.Show(LocalizersRegistry.Localize("ExportedFileIsTooLongMessage"), LocalizersRegistry.Localize("ExportedFileIsTooLongTitle"), GaldeTixButton.OK, GaldeTixImage.Information);
                return;
            }

            // Null when recognition is off. With recognition on and no language chosen this is an
            // empty list.
            List<string> selectedLanguages = ocrEnabled ? this.SelectedLanguages.Select(l => l.Name).ToList() : null;

            // LimitedOcrEnabled keeps its default of false here. The same list object goes into
            // the result and into the settings below.
            this.RaiseRequestClose(new ConvertOptionsResult(ocrEnabled, selectedLanguages));

            if (ocrEnabled)
            {
                // Runs only with recognition on, so turning recognition off leaves the saved
                // languages untouched.
                OfficeSuiteConfiguration.Module.Open(moduleSettings =>
                {
                    // Clearing first replaces the saved list instead of merging it, so the next
                    // OnDialogOpened restores exactly this choice in this order.
                    moduleSettings.PDFApp.ConvertLanguages.Clear();
                    selectedLanguages.ForEach(language => moduleSettings.PDFApp.ConvertLanguages.Add(language));
                });
            }
        }
    }
}
