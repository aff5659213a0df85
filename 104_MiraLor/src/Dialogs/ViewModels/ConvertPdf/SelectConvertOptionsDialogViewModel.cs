/*
 * Holds the options a user picks before a PDF is converted to Excel, and hands them back when the
 * dialog closes. OnDialogOpened reads the dialog parameters and rejects any export format other
 * than Excel. Only after that check does it create ApplyCommand, so Apply cannot run before a
 * successful open. The bound properties hold the OCR mode, the WYSIWYG flag, the annotation
 * handling, formatting, single-sheet output and a language, which starts on a shared automatic
 * entry. Apply turns the language choice into a name list and an API code, both null for
 * automatic, and closes the dialog with a ConvertOptionsResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Dialogs.ViewModels.ConvertPdf
{
    /// <summary>
    /// The dialog service must call OnDialogOpened with SelectConvertOptionsDialogParameters before
    /// the view uses ApplyCommand. Until then, ApplyCommand is null and ExportFormat holds its
    /// default value.
    /// </summary>
    internal class SelectConvertOptionsDialogViewModel : DialogAware
    {
        /// <summary>
        /// Set once by the constructor, which rejects null.
        /// </summary>
        private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;

        /// <summary>
        /// Fixed table of the languages the dialog offers, kept in the order written. Because this
        /// is an instance property initializer, every view model builds its own entry objects, so
        /// two dialogs never share entries. Many entries pass only their first argument and leave
        /// the other three null. Apply reads Name, ConvertApiLanguageCode and LanguageCode from the
        /// selected entry. An entry whose two code values are both null still produces a name list,
        /// but its API code is null.
        /// </summary>
        public ConvertLanguageViewModel[] AllLanguages { get; } = new ConvertLanguageViewModel[]
        {
            new ConvertLanguageViewModel("Abkhaz", null, null, null),
            new ConvertLanguageViewModel("Adyghe", null, null, null),
            new ConvertLanguageViewModel("Afrikaans", null, null, null),
            new ConvertLanguageViewModel("Agul", null, null, null),
            new ConvertLanguageViewModel("Albanian", null, null, null),
            new ConvertLanguageViewModel("Altaic", null, null, null),
            new ConvertLanguageViewModel("Arabic", "Arabic (Saudi Arabia)", "ar-EG", "ar"),
            new ConvertLanguageViewModel("ArmenianEastern", "Armenian (Eastern)", null, null),
            new ConvertLanguageViewModel("ArmenianGrabar", "Armenian (Grabar)", null, null),
            new ConvertLanguageViewModel("ArmenianWestern", "Armenian (Western)", null, null),
            new ConvertLanguageViewModel("Avar", null, null, null),
            new ConvertLanguageViewModel("Aymara", null, null, null),
            new ConvertLanguageViewModel("AzeriCyrillic", "Azerbaijani (Cyrillic)", null, null),
            new ConvertLanguageViewModel("AzeriLatin", "Azerbaijani (Latin)", null, null),
            new ConvertLanguageViewModel("Bashkir", null, null, null),
            new ConvertLanguageViewModel("Basque", null, null, null),
            new ConvertLanguageViewModel("Belarusian", "Belarussian", null, null),
            new ConvertLanguageViewModel("Bemba", null, null, null),
            new ConvertLanguageViewModel("Blackfoot", null, null, null),
            new ConvertLanguageViewModel("Breton", null, null, null),
            new ConvertLanguageViewModel("Bugotu", null, null, null),
            new ConvertLanguageViewModel("Bulgarian", null, "bg-BG", null),
            new ConvertLanguageViewModel("Buryat", null, null, null),
            new ConvertLanguageViewModel("Catalan", null, null, "ca"),
            new ConvertLanguageViewModel("Chamorro", null, null, null),
            new ConvertLanguageViewModel("Chechen", null, null, null),
            new ConvertLanguageViewModel("ChinesePRC", "Chinese Simplified", "zh-CN", "zh"),
            new ConvertLanguageViewModel("ChineseTaiwan", "Chinese Traditional", null, null),
            new ConvertLanguageViewModel("Chukcha", null, null, null),
            new ConvertLanguageViewModel("Chuvash", null, null, null),
            new ConvertLanguageViewModel("CMC7", "For MICR CMC-7 text type", null, null),
            new ConvertLanguageViewModel("Corsican", null, null, null),
            new ConvertLanguageViewModel("CrimeanTatar", "Crimean Tatar", null, null),
            new ConvertLanguageViewModel("Croatian", null, null, null),
            new ConvertLanguageViewModel("Crow", null, null, null),
            new ConvertLanguageViewModel("Czech", null, "cs-CZ", null),
            new ConvertLanguageViewModel("Danish", null, null, "da"),
            new ConvertLanguageViewModel("Dargwa", null, null, null),
            new ConvertLanguageViewModel("Digits", "Numbers", null, null),
            new ConvertLanguageViewModel("Dungan", null, null, null),
            new ConvertLanguageViewModel("Dutch", "Dutch (Netherlands)", null, "nl"),
            new ConvertLanguageViewModel("DutchBelgian", "Dutch (Belgium)", null, null),
            new ConvertLanguageViewModel("E13B", "For MICR (E-13B) text type", null, null),
            new ConvertLanguageViewModel("English", null, "en-US", "en"),
            new ConvertLanguageViewModel("EskimoCyrillic", "Eskimo (Cyrillic)", null, null),
            new ConvertLanguageViewModel("EskimoLatin", "Eskimo (Latin)", null, null),
            new ConvertLanguageViewModel("Esperanto", null, null, null),
            new ConvertLanguageViewModel("Estonian", null, null, null),
            new ConvertLanguageViewModel("Even", null, null, null),
            new ConvertLanguageViewModel("Evenki", null, null, null),
            new ConvertLanguageViewModel("Farsi", null, null, null),
            new ConvertLanguageViewModel("Faeroese", null, null, null),
            new ConvertLanguageViewModel("Fijian", null, null, null),
            new ConvertLanguageViewModel("Finnish", null, null, "fi"),
            new ConvertLanguageViewModel("French", null, "fr-FR", "fr"),
            new ConvertLanguageViewModel("Frisian", null, null, null),
            new ConvertLanguageViewModel("Friulian", null, null, null),
            new ConvertLanguageViewModel("GaelicScottish", "Scottish Gaelic", null, null),
            new ConvertLanguageViewModel("Gagauz", null, null, null),
            new ConvertLanguageViewModel("Galician", null, null, null),
            new ConvertLanguageViewModel("Ganda", null, null, null),
            new ConvertLanguageViewModel("German", null, "de-DE", "de"),
            new ConvertLanguageViewModel("GermanLuxembourg", "German (Luxembourg)", null, null),
            new ConvertLanguageViewModel("GermanNewSpelling", "German (new spelling)", null, null),
            new ConvertLanguageViewModel("Greek", null, null, "el"),
            new ConvertLanguageViewModel("Guarani", null, null, null),
            new ConvertLanguageViewModel("Hani", null, null, null),
            new ConvertLanguageViewModel("Hausa", null, null, null),
            new ConvertLanguageViewModel("Hawaiian", null, null, null),
            new ConvertLanguageViewModel("Hebrew", null, "he-IL", null),
            new ConvertLanguageViewModel("Hungarian", null, null, null),
            new ConvertLanguageViewModel("Icelandic", null, null, null),
            new ConvertLanguageViewModel("Ido", null, null, null),
            new ConvertLanguageViewModel("Indonesian", null, null, null),
            new ConvertLanguageViewModel("Ingush", null, null, null),
            new ConvertLanguageViewModel("Interlingua", null, null, null),
            new ConvertLanguageViewModel("Irish", null, null, null),
            new ConvertLanguageViewModel("Italian", null, "it-IT", "it"),
            new ConvertLanguageViewModel("Japanese", null, "ja-JP", "ja"),
            new ConvertLanguageViewModel("Kabardian", null, null, null),
            new ConvertLanguageViewModel("Kalmyk", null, null, null),
            new ConvertLanguageViewModel("KarachayBalkar", "Karachay-Balkar", null, null),
            new ConvertLanguageViewModel("Karakalpak", null, null, null),
            new ConvertLanguageViewModel("Kasub", null, null, null),
            new ConvertLanguageViewModel("Kawa", null, null, null),
            new ConvertLanguageViewModel("Kazakh", null, null, null),
            new ConvertLanguageViewModel("Khakas", null, null, null),
            new ConvertLanguageViewModel("Khanty", null, null, null),
            new ConvertLanguageViewModel("Kikuyu", null, null, null),
            new ConvertLanguageViewModel("Kirghiz", null, null, null),
            new ConvertLanguageViewModel("Kongo", null, null, null),
            new ConvertLanguageViewModel("Korean", null, null, "ko"),
            new ConvertLanguageViewModel("KoreanHangul", "Korean (Hangul)", null, null),
            new ConvertLanguageViewModel("Koryak", null, null, null),
            new ConvertLanguageViewModel("Kpelle", null, null, null),
            new ConvertLanguageViewModel("Kumyk", null, null, null),
            new ConvertLanguageViewModel("Kurdish", null, null, null),
            new ConvertLanguageViewModel("Lak", null, null, null),
            new ConvertLanguageViewModel("Lappish", "Sami (Lappish)", null, null),
            new ConvertLanguageViewModel("Latin", null, null, null),
            new ConvertLanguageViewModel("Latvian", null, null, null),
            new ConvertLanguageViewModel("LatvianGothic", "Latvian language written in Gothic script", null, null),
            new ConvertLanguageViewModel("Lezgin", null, null, null),
            new ConvertLanguageViewModel("Lithuanian", null, null, null),
            new ConvertLanguageViewModel("Luba", null, null, null),
            new ConvertLanguageViewModel("Macedonian", null, null, null),
            new ConvertLanguageViewModel("Malagasy", null, null, null),
            new ConvertLanguageViewModel("Malay", null, null, null),
            new ConvertLanguageViewModel("Malinke", null, null, null),
            new ConvertLanguageViewModel("Maltese", null, null, null),
            new ConvertLanguageViewModel("Mansi", null, null, null),
            new ConvertLanguageViewModel("Maori", null, null, null),
            new ConvertLanguageViewModel("Mari", null, null, null),
            new ConvertLanguageViewModel("Maya", null, null, null),
            new ConvertLanguageViewModel("Miao", null, null, null),
            new ConvertLanguageViewModel("Minangkabau", null, null, null),
            new ConvertLanguageViewModel("Mohawk", null, null, null),
            new ConvertLanguageViewModel("Mongol", null, null, null),
            new ConvertLanguageViewModel("Mordvin", null, null, null),
            new ConvertLanguageViewModel("Nahuatl", null, null, null),
            new ConvertLanguageViewModel("Nenets", null, null, null),
            new ConvertLanguageViewModel("Nivkh", null, null, null),
            new ConvertLanguageViewModel("Nogay", null, null, null),
            new ConvertLanguageViewModel("Norwegian", "NorwegianNynorsk + NorwegianBokmal", null, "no"),
            new ConvertLanguageViewModel("NorwegianBokmal", "Norwegian (Bokmal)", null, null),
            new ConvertLanguageViewModel("NorwegianNynorsk", "Norwegian (Nynorsk)", null, null),
            new ConvertLanguageViewModel("Nyanja", null, null, null),
            new ConvertLanguageViewModel("Occidental", null, null, null),
            new ConvertLanguageViewModel("Ojibway", null, null, null),
            new ConvertLanguageViewModel("OldEnglish", "Old English", null, null),
            new ConvertLanguageViewModel("OldFrench", "Old French", null, null),
            new ConvertLanguageViewModel("OldGerman", "Old German", null, null),
            new ConvertLanguageViewModel("OldItalian", "Old Italian", null, null),
            new ConvertLanguageViewModel("OldSlavonic", "Old Slavonic", null, null),
            new ConvertLanguageViewModel("OldSpanish", "Old Spanish", null, null),
            new ConvertLanguageViewModel("Ossetian", null, null, null),
            new ConvertLanguageViewModel("Papiamento", null, null, null),
            new ConvertLanguageViewModel("PidginEnglish", "Tok Pisin", null, null),
            new ConvertLanguageViewModel("Polish", null, "pl-PL", "pl"),
            new ConvertLanguageViewModel("PortugueseBrazilian", "Portuguese (Brazil)", "pt-BR", "pt"),
            new ConvertLanguageViewModel("PortugueseStandard", "Portuguese (Portugal)", "pt-PT", "pt"),
            new ConvertLanguageViewModel("Provencal", null, null, null),
            new ConvertLanguageViewModel("Quechua", null, null, null),
            new ConvertLanguageViewModel("RhaetoRomanic", "Rhaeto-Romanic", null, null),
            new ConvertLanguageViewModel("Romanian", null, null, "ro"),
            new ConvertLanguageViewModel("RomanianMoldavia", "Romanian (Moldavia)", null, null),
            new ConvertLanguageViewModel("Romany", null, null, null),
            new ConvertLanguageViewModel("Ruanda", null, null, null),
            new ConvertLanguageViewModel("Rundi", null, null, null),
            new ConvertLanguageViewModel("RussianOldSpelling", "Russian (old spelling)", null, null),
            new ConvertLanguageViewModel("Russian", null, "ru-RU", "ru"),
            new ConvertLanguageViewModel("Samoan", null, null, null),
            new ConvertLanguageViewModel("Selkup", null, null, null),
            new ConvertLanguageViewModel("SerbianCyrillic", "Serbian (Cyrillic)", null, null),
            new ConvertLanguageViewModel("SerbianLatin", "Serbian (Latin)", null, null),
            new ConvertLanguageViewModel("Shona", null, null, null),
            new ConvertLanguageViewModel("SiouxDakota", "Sioux (Dakota)", null, null),
            new ConvertLanguageViewModel("Slovak", null, null, null),
            new ConvertLanguageViewModel("Slovenian", null, null, "sl"),
            new ConvertLanguageViewModel("Somali", null, null, null),
            new ConvertLanguageViewModel("Sorbian", null, null, null),
            new ConvertLanguageViewModel("Sotho", null, null, null),
            new ConvertLanguageViewModel("Spanish", null, "es-ES", "es"),
            new ConvertLanguageViewModel("Sunda", null, null, null),
            new ConvertLanguageViewModel("Swahili", null, null, null),
            new ConvertLanguageViewModel("Swazi", null, null, null),
            new ConvertLanguageViewModel("Swedish", null, "sv-SE", "sv"),
            new ConvertLanguageViewModel("Tabassaran", null, null, null),
            new ConvertLanguageViewModel("Tagalog", null, null, null),
            new ConvertLanguageViewModel("Tahitian", null, null, null),
            new ConvertLanguageViewModel("Tajik", null, null, null),
            new ConvertLanguageViewModel("Tatar", null, null, null),
            new ConvertLanguageViewModel("Thai", null, "th-TH", "th"),
            new ConvertLanguageViewModel("Jingpo", null, null, null),
            new ConvertLanguageViewModel("Tongan", null, null, null),
            new ConvertLanguageViewModel("Tswana", null, null, null),
            new ConvertLanguageViewModel("Tun", null, null, null),
            new ConvertLanguageViewModel("Turkish", null, null, "tr"),
            new ConvertLanguageViewModel("Turkmen", null, null, null),
            new ConvertLanguageViewModel("Tuvan", null, null, null),
            new ConvertLanguageViewModel("Udmurt", null, null, null),
            new ConvertLanguageViewModel("UighurCyrillic", "Uighur (Cyrillic)", null, null),
            new ConvertLanguageViewModel("UighurLatin", "Uighur (Latin)", null, null),
            new ConvertLanguageViewModel("Ukrainian", null, null, "uk"),
            new ConvertLanguageViewModel("UzbekCyrillic", "Uzbek (Cyrillic)", null, null),
            new ConvertLanguageViewModel("UzbekLatin", "Uzbek (Latin)", null, null),
            new ConvertLanguageViewModel("Vietnamese", null, null, null),
            new ConvertLanguageViewModel("Visayan", "Cebuano", null, null),
            new ConvertLanguageViewModel("Welsh", null, null, null),
            new ConvertLanguageViewModel("Wolof", null, null, null),
            new ConvertLanguageViewModel("Xhosa", null, null, null),
            new ConvertLanguageViewModel("Yakut", null, null, null),
            new ConvertLanguageViewModel("Yiddish", null, null, null),
            new ConvertLanguageViewModel("Zapotec", null, null, null),
            new ConvertLanguageViewModel("Zulu", null, null, null),
        };

        /// <summary>
        /// Built with all four arguments null and shared as a static by every instance of this
        /// class. Apply compares the current selection with this object using ==, and that
        /// comparison alone is what makes it send null for both language values.
        /// </summary>
        private static readonly ConvertLanguageViewModel AutomaticLanguage = new ConvertLanguageViewModel(null, null, null, null);

        /// <summary>
        /// ocrMode, wysiwyg and pdfAnnotations start at their types' default values and keep them
        /// unless the view sets something else.
        /// </summary>
        private ConvertOcrMode ocrMode;
        private bool wysiwyg;
        private PdfAnnotationsMode pdfAnnotations;
        /// <summary>
        /// Both of these start as true, so Apply passes true for formatting and single sheet if the
        /// view never changes them.
        /// </summary>
        private bool includeFormatting = true;
        private bool singleSheet = true;
        /// <summary>
        /// Starts on the automatic entry, so Apply sends null for both language values unless the
        /// user picks a language.
        /// </summary>
        private ConvertLanguageViewModel selectedLanguage = AutomaticLanguage;

        public SelectConvertOptionsDialogViewModel(QuareFen.Core.Contracts.Interfaces.ILogger logger)
        {
            // A null logger throws ArgumentNullException here, so the view model cannot be built
            // without one.
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Assigned only in OnDialogOpened. After a successful open it is always Excel, because any
        /// other value throws there.
        /// </summary>
        public ConvertExportFormat ExportFormat { get; private set; }

        public ConvertLanguageViewModel SelectedLanguage
        {
            get => selectedLanguage;
            // The setter accepts any entry. Apply treats only the AutomaticLanguage object as
            // automatic and handles every other value as a named language.
            set => SetProperty(ref selectedLanguage, value);
        }

        /// <summary>
        /// Builds a new lazy sequence on every read, with the automatic entry first and then
        /// AllLanguages in table order. Its items are the same objects held in AllLanguages and in
        /// the AutomaticLanguage field. The default SelectedLanguage is therefore the first item of
        /// this list.
        /// </summary>
        public IEnumerable<ConvertLanguageViewModel> AllLanguagesWithAutomatic => new[] { AutomaticLanguage }.Concat(AllLanguages);

        /// <summary>
        /// This option and the four after it are stored in their fields through the base
        /// SetProperty. Apply reads them when the command runs, so a change made after Apply does
        /// not affect the result that was already sent.
        /// </summary>
        public ConvertOcrMode OcrMode
        {
            get => ocrMode;
            set => SetProperty(ref ocrMode, value);
        }

        public bool Wysiwyg
        {
            get => wysiwyg;
            set => SetProperty(ref wysiwyg, value);
        }

        public PdfAnnotationsMode PdfAnnotations
        {
            get => pdfAnnotations;
            set => SetProperty(ref pdfAnnotations, value);
        }

        public bool IncludeFormatting
        {
            get => includeFormatting;
            set => SetProperty(ref includeFormatting, value);
        }

        public bool SingleSheet
        {
            get => singleSheet;
            set => SetProperty(ref singleSheet, value);
        }

        /// <summary>
        /// Stays null until OnDialogOpened assigns it. The assignment goes through a plain
        /// auto-property setter, not through SetProperty.
        /// </summary>
        public ICommand ApplyCommand { get; private set; }

        public override void OnDialogOpened(IDialogParameters dialogParams)
        {
            // The direct cast throws InvalidCastException for any other parameter type, so this
            // dialog must be opened with SelectConvertOptionsDialogParameters.
            var parameters = (DialogServices.Parameters.SelectConvertOptionsDialogParameters)dialogParams;

            // Assigned before the check below, so ExportFormat keeps the rejected value even when
            // the method throws.
            ExportFormat = parameters.ExportFormat;

            // Only Excel is accepted. Any other format throws before ApplyCommand is
            // created, so the dialog is never left with a usable Apply action for a format it does
            // not handle.
            switch (ExportFormat)
            {
                case ConvertExportFormat.Excel:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ExportFormat), ExportFormat, "Unsupported export format.");
            }

            // Running the command goes through PremiumFeatureCommand, which is built with the
            // FeatureId from the parameters and wraps the DelegateCommand that calls Apply.
            ApplyCommand = new Commands.PremiumFeatureCommand(new Prism.Commands.DelegateCommand(Apply), parameters.FeatureId);
        }

        /// <summary>
        /// Collects the current property values into a ConvertOptionsResult and asks the dialog to
        /// close with it. Example: with Russian selected, languagesList is a one-item list holding
        /// that entry's Name. languagesApiName is its ConvertApiLanguageCode, or its LanguageCode
        /// when that is null. With the automatic entry selected, both values are null.
        /// </summary>
        private void Apply()
        {
            // The list never holds more than one name. Null, not an empty list, stands for
            // automatic.
            var languagesList = SelectedLanguage == AutomaticLanguage
                ? null
                : new List<string> { SelectedLanguage.Name };

            // ConvertApiLanguageCode is used when it is set, and LanguageCode otherwise. An entry
            // with neither yields null here, while languagesList above still carries its name.
            var languagesApiName = SelectedLanguage == AutomaticLanguage
                ? null
                : SelectedLanguage.ConvertApiLanguageCode ?? SelectedLanguage.LanguageCode;

            // The order here must match the ConvertOptionsResult constructor: the language list
            // comes first, the API code comes last, and the five option values sit between them in
            // this order.
            RaiseRequestClose(new DialogServices.Results.ConvertOptionsResult(
                languagesList,
                OcrMode,
                Wysiwyg,
                PdfAnnotations,
                IncludeFormatting,
                SingleSheet,
                languagesApiName));
        }
    }
}
