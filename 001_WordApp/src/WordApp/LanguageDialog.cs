/*
 * Builds the list of languages for a language dialog and keeps track of the chosen entry. The
 * constructor takes the cultures from CultureInfo.GetCultures, leaving out a fixed set of LCIDs.
 * It prefixes a check mark to the ones the Windows spell checker supports and sorts them by name,
 * ignoring that mark. The current keyboard languages then go to the top with a keyboard suffix,
 * with a blank separator below them, and the saved default language, if set, is moved to the very
 * top. Setting TextLanguageCode picks the matching entry, and SetAsDefaultCommand saves the
 * selected entry's code to settings.
 */
using MiraLor;
using OfficeSuite.Localization;
using quarefen.wordbe;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using String = System.String;

namespace WordApp
{
    /// <summary>
    /// One row of the language list; the same type serves both real languages and the blank
    /// separator row.
    /// </summary>
    public class LanguageCodeItem
    {
        public int LangCode { get; set; }
        public String isoName { get; set; }
        public String DisplayName { get; set; }
        public bool IsSpellSupportedLanguage { get; set; }
        /// <summary>
        /// Defaults to true; only the separator row built in the constructor sets it to false.
        /// </summary>
        public bool HasText { get; set; } = true;
    }
}

namespace WordApp.Dialogs
{
    class LanguageDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Strips a leading CheckMark from both names before an ordinal-culture string compare, so
        /// "✓ English - United States" sorts as "English - United States" among the unmarked names.
        /// </summary>
        private class LanguageCodeItemComparer : IComparer<LanguageCodeItem>
        {
            public int Compare(LanguageCodeItem x, LanguageCodeItem y)
            {
                String displayNameXNoCheck = x.DisplayName;
                if (displayNameXNoCheck.StartsWith(CheckMark))
                    displayNameXNoCheck = displayNameXNoCheck.Remove(0, CheckMark.Length);

                String displayNameYNoCheck = y.DisplayName;
                if (displayNameYNoCheck.StartsWith(CheckMark))
                    displayNameYNoCheck = displayNameYNoCheck.Remove(0, CheckMark.Length);

                return displayNameXNoCheck.CompareTo(displayNameYNoCheck);
            }
        }

        /// <summary>
        /// Treats two keyboards as equal when their LayoutName strings match, which is how
        /// duplicate layouts are detected.
        /// </summary>
        private class InputLanguageComparer : IEqualityComparer<InputLanguage>
        {
            public bool Equals(InputLanguage x, InputLanguage y)
            {
                return x.LayoutName.Equals(y.LayoutName);
            }
            public int GetHashCode(InputLanguage obj)
            {
                return obj.LayoutName.GetHashCode();
            }
        }

        private List<LanguageCodeItem> _languageCodeItems;
        private LanguageCodeItem _selectedLanguage;
        private int _textLanguageCode;
        /// <summary>
        /// Shared by all instances and filled once: after the first construction it is non-null, so
        /// the spell checker is never queried again, even if it failed to initialize and left the
        /// list empty.
        /// </summary>
        private static List<String> supportedLanguages = null;

        public static readonly String CheckMark = "✓ ";

        /// <summary>
        /// Field initializers such as invalidCodes run before this body, so that list is already
        /// filled when the culture loop reads it.
        /// </summary>
        public LanguageDialogViewModel()
        {
            if (supportedLanguages == null)
            {
                supportedLanguages = new List<string>();
                WindowsSpellChecker spellChecker = WindowsSpellChecker.create();
                if (spellChecker.isInitializedOk())
                {
                    foreach (string language in spellChecker.getSupportedLanguages())
                    {
                        supportedLanguages.Add(language);
                    }
                }
                // Disposed whether or not initialization succeeded, since only the language names
                // are kept.
                spellChecker.Dispose();
            }

            CultureInfo[] cultureInfos = CultureInfo.GetCultures(CultureTypes.AllCultures);
            _languageCodeItems = new List<LanguageCodeItem>(cultureInfos.Length);

            foreach (CultureInfo cultureInfo in cultureInfos)
            {
                if (!invalidCodes.Contains(cultureInfo.LCID))
                {
                    LanguageCodeItem langItem = new LanguageCodeItem();
                    langItem.LangCode = cultureInfo.LCID;
                    langItem.isoName = cultureInfo.Name;
                    // Parentheses become a dash, so "English (United States)" is shown as "English
                    // - United States".
                    String regionName = cultureInfo.DisplayName;
                    regionName = regionName.Replace("(", "- ");
                    regionName = regionName.Replace(")", "");
                    langItem.DisplayName = regionName;
                    // Matching is by culture name, such as "en-US", against the spell checker's
                    // language strings.
                    if (supportedLanguages != null && supportedLanguages.Contains(cultureInfo.Name))
                    {
                        langItem.IsSpellSupportedLanguage = true;
                        langItem.DisplayName = CheckMark + langItem.DisplayName;
                    }
                    _languageCodeItems.Add(langItem);
                }
            }

            _languageCodeItems.Sort(new LanguageCodeItemComparer());

            var header = false;
            // Every keyboard is inserted at index 0, so keyboards A then B end up as [B, A,
            // separator, sorted cultures...].
            var languages = LanguageCodes.GetCurrentKeyboardLanguages();
            var insertedKeyboards = new List<InputLanguage>();
            foreach (var keyb in languages)
            {
                // A keyboard whose layout name has already been added is skipped, and the loop
                // goes on with the next keyboard.
                if (insertedKeyboards.Contains(keyb, new InputLanguageComparer()))
                    continue;

                // The culture row with the same LCID is removed so that the language appears once,
                // as a keyboard row.
                LanguageCodeItem existingItem = _languageCodeItems.Find((item1) => item1.LangCode == keyb.Culture.LCID);
                if (existingItem != null)
                    _languageCodeItems.Remove(existingItem);
                insertedKeyboards.Add(keyb);
                var langItem = new LanguageCodeItem();
                langItem.LangCode = keyb.Culture.LCID;
                var regionName = keyb.Culture.DisplayName;
                regionName = regionName.Replace("(", "- ");
                regionName = regionName.Replace(")", "");
                langItem.DisplayName = regionName;
                langItem.isoName = keyb.Culture.Name;
                if (supportedLanguages != null && supportedLanguages.Contains(langItem.isoName))
                {
                    langItem.IsSpellSupportedLanguage = true;
                    langItem.DisplayName = CheckMark + langItem.DisplayName;
                }

                langItem.DisplayName = langItem.DisplayName + " - " + EldaNix.Current.Resources.LStr("LanguageDialog_KeyboardItem");
                // The separator is inserted only before the first keyboard; later keyboards are
                // inserted above it, so it stays below all of them.
                if(!header)
                {
                    _languageCodeItems.Insert(0, new LanguageCodeItem() { HasText = false });
                    header = true;
                }
                _languageCodeItems.Insert(0, langItem);
            }

            // Moves the saved default above everything, keyboards included; a code of 0 or less
            // leaves the order unchanged.
            if (RenriNia.Settings.Language != null)
            {
                int code = (int)RenriNia.Settings.Language.DefaultLanguage;
                try
                {
                    if (code > 0)
                    {
                        // First throws when no row has this code, and the empty catch then leaves
                        // the list as it is.
                        LanguageCodeItem item = _languageCodeItems.First(langItem => langItem.LangCode == code);
                        if (item != null)
                        {
                            _languageCodeItems.Remove(item);
                            _languageCodeItems.Insert(0, item);
                        }
                    }

                }
                catch { }
            }
        }

        /// <summary>
        /// Each get returns a new command; it reads _selectedLanguage when it runs, not when the
        /// command is created.
        /// </summary>
        public ICommand SetAsDefaultCommand
        {
            get
            {
                return new DelegateCommand((param) =>
                {
                    RenriNia.ChangeSettings((settings) =>
                    {
                        settings.Language.DefaultLanguage = _selectedLanguage.LangCode;
                        return true;
                    }
                    );

                    GaldeTix.Show(String.Format(EldaNix.Current.Resources.LStr("LanguageDialog_DefaultLanguagaSet"), _selectedLanguage.DisplayName),
                                      EldaNix.Current.Resources.LStr("LanguageDialog_Title"));
                }
                );
            }
        }

        /// <summary>
        /// Takes the first row whose LangCode equals _textLanguageCode, and otherwise falls back to
        /// the top row, which is the default language, a keyboard or the first sorted culture.
        /// </summary>
        public void SelectLangCode()
        {
            _selectedLanguage = null;
            foreach (LanguageCodeItem item in _languageCodeItems)
            {
                if (item.LangCode == _textLanguageCode)
                {
                    _selectedLanguage = item;
                    break;
                }
            }

            if (_selectedLanguage == null)
                _selectedLanguage = _languageCodeItems[0];
        }

        private List<int> invalidCodes = new List<int> { 0x1000, 0x2000, 0x2400, 0x2800, 0x2C00, 0x3000, 0x3400, 0x3800, 0x3C00, 0x4000, 0x4400, 0x4800, 0x4C00 };

        /// <summary>
        /// The setter reselects at once; it changes _selectedLanguage directly and does not raise
        /// NotifyPropertyChanged for SelectedLanguage.
        /// </summary>
        public int TextLanguageCode
        {
            get
            {
                return _textLanguageCode;
            }
            set
            {
                _textLanguageCode = value;
                SelectLangCode();
            }
        }

        /// <summary>
        /// Returns the live list and not a copy, so callers see and share the same instance.
        /// </summary>
        public List<LanguageCodeItem> LanguageCodeList
        {
            get
            {
                return _languageCodeItems;
            }
        }

        public LanguageCodeItem SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                _selectedLanguage = value;
                NotifyPropertyChanged("SelectedLanguage");
            }
        }
    }
}
