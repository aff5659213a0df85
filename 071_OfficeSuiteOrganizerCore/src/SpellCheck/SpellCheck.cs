/*
 * Lists the 42 languages offered for spell checking, each as a display name and a language tag.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.SpellCheck
{
    /// <summary>
    /// Holds no state besides the list, which is built once when the type is initialized.
    /// </summary>
    public static class SpellCheck
    {
        /// <summary>
        /// Entries keep the listed order, which is not alphabetical (Danish comes before Czech,
        /// Tajik after Ukrainian). Most codes carry a region, but Armenian, Korean, Albanian and
        /// Serbian use a bare language code, so code comparisons must not assume a region part.
        /// SpellCheckLanguage equality compares only Code, so looking up a language here with
        /// Contains matches on the code alone, and "en-GB" and "en-US" are different entries.
        /// </summary>
        public static readonly IEnumerable<SpellCheckLanguage> SupportedLanguages = new[]
        {
            new SpellCheckLanguage("English - United Kingdom", "en-GB"),
            new SpellCheckLanguage("English - United States", "en-US"),
            new SpellCheckLanguage("English - Australia", "en-AU"),
            new SpellCheckLanguage("English - Canada", "en-CA"),
            new SpellCheckLanguage("Bulgarian", "bg-BG"),
            new SpellCheckLanguage("Danish", "da-DK"),
            new SpellCheckLanguage("Czech", "cs-CZ"),
            new SpellCheckLanguage("Welsh", "cy-GB"),
            new SpellCheckLanguage("Greek", "el-GR"),
            new SpellCheckLanguage("German", "de-DE"),
            new SpellCheckLanguage("Spanish", "es-ES"),
            new SpellCheckLanguage("Estonian", "et-EE"),
            new SpellCheckLanguage("Farsi", "fa-IR"),
            new SpellCheckLanguage("Faroese", "fo-FO"),
            new SpellCheckLanguage("French", "fr-FR"),
            new SpellCheckLanguage("Hebrew", "he-IL"),
            new SpellCheckLanguage("Hindi", "hi-IN"),
            new SpellCheckLanguage("Croatian", "hr-HR"),
            new SpellCheckLanguage("Hungarian", "hu-HU"),
            new SpellCheckLanguage("Armenian", "hy"),
            new SpellCheckLanguage("Indonesian", "id-ID"),
            new SpellCheckLanguage("Italian", "it-IT"),
            new SpellCheckLanguage("Korean", "ko"),
            new SpellCheckLanguage("Lithuanian", "lt-LT"),
            new SpellCheckLanguage("Latvian", "lv-LV"),
            new SpellCheckLanguage("Norwegian", "nb-NO"),
            new SpellCheckLanguage("Polish", "pl-PL"),
            new SpellCheckLanguage("Portuguese - Portugal", "pt-PT"),
            new SpellCheckLanguage("Portuguese - Brazil", "pt-BR"),
            new SpellCheckLanguage("Dutch - Netherlands", "nl-NL"),
            new SpellCheckLanguage("Romanian", "ro-RO"),
            new SpellCheckLanguage("Russian", "ru-RU"),
            new SpellCheckLanguage("Slovak", "sk-SK"),
            new SpellCheckLanguage("Slovenian", "sl-SI"),
            new SpellCheckLanguage("Albanian", "sq"),
            new SpellCheckLanguage("Serbian", "sr"),
            new SpellCheckLanguage("Swedish", "sv-SE"),
            new SpellCheckLanguage("Tamil - India", "ta-IN"),
            new SpellCheckLanguage("Ukrainian", "uk-UA"),
            new SpellCheckLanguage("Tajik", "tg-TG"),
            new SpellCheckLanguage("Turkish", "tr-TR"),
            new SpellCheckLanguage("Vietnamese", "vi-VN")
        };
    }
}
