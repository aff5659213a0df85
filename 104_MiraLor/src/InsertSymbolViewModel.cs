/*
 * Holds the state behind the symbol dialog. It tracks one selected code point, taken either from
 * the main grid or from a recent-symbols list. The two are mutually exclusive, and -1 means none.
 * From that code point it derives the display string, hex code, Unicode name, font family and
 * containing Unicode set. Typing a hex code, picking a set or picking a symbol all end in
 * SelectedSymbol, which calls UpdateSymbol to refresh the derived fields and then raises
 * SymbolUpdated. It also offers a fixed list of special characters, whose command raises
 * InsertSpecialCharacterRequested, and a command that launches the system character map.
 */
using Microsoft.Win32;
using QuareFen.Localization.Resources;
using MiraLor.Controls;
using MiraLor.Controls.SideBars;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor
{
    public class InsertSymbolViewModel : ViewModelBase
    {
        /// <summary>
        /// Event triggered when selected symbol has changed
        /// </summary>
        public event EventHandler<EventArgs> SymbolUpdated;
        public event EventHandler<InsertSpecialCharacterEventArgs> InsertSpecialCharacterRequested;

        private UnicodeSets _unicodeSets = new UnicodeSets();
        private int _selectedSymbol;
        private int _selectedRecentSymbol;
        /// <summary>
        /// The last code point passed to UpdateSymbol, reused to redraw the symbol when the
        /// recent-symbol font changes.
        /// </summary>
        private int _lastSymbolSet;
        private string _selectedSymbolString;
        private string _symbolUnicodeCode;
        private string _unicodeSymbolName;
        private FontListItemViewModel _selectedFont;
        private UnicodeSetItem _selectedUnicodeSetItem;
        private FontListItemViewModel _selectedSymbolFontListItem;
        private string _selectedSymbolFontFamily;
        private readonly ReadOnlyCollection<SpecialCharacterItem> _specialCharacters;

        public InsertSymbolViewModel()
        {
            // All three start at -1, meaning nothing is selected.
            _selectedSymbol = -1;
            _selectedRecentSymbol = -1;
            _lastSymbolSet = -1;
            _specialCharacters = CreateSpecialCharacters();
            InsertSpecialCharacterCommand = new DelegateCommand(InsertSpecialCharacter, CanInsertSpecialCharacter);
            OpenCharacterMapCommand = new DelegateCommand(OpenCharacterMap);
        }

        public IReadOnlyList<SpecialCharacterItem> SpecialCharacters => _specialCharacters;

        public ICommand InsertSpecialCharacterCommand { get; }

        public ICommand OpenCharacterMapCommand { get; }

        public int SelectedSymbol
        {
            get => _selectedSymbol;
            set
            {
                if (_selectedSymbol != value)
                {
                    _selectedSymbol = value;
                    NotifyPropertyChanged("SelectedSymbol");
                    // The order matters: the containing set is found first, then the derived
                    // fields are refreshed, then the recent selection is cleared.
                    SetSelectedUnicodeSetItem(_selectedSymbol);
                    UpdateSymbol(_selectedSymbol, SelectedFont);
                    // This writes the field directly, so no change notification is raised for
                    // SelectedRecentSymbol.
                    _selectedRecentSymbol = -1;
                    OnSymbolUpdated();
                }
            }
        }

        public int SelectedRecentSymbol
        {
            get => _selectedRecentSymbol;
            set
            {
                if (_selectedRecentSymbol != value)
                {
                    _selectedRecentSymbol = value;
                    NotifyPropertyChanged("SelectedRecentSymbol");
                    // A recent symbol is drawn with its own font item, not with SelectedFont.
                    UpdateSymbol(_selectedRecentSymbol, SelectedRecentSymbolFontListItem);
                    // Mirrors the main setter: the grid selection is cleared by field, without a
                    // notification or a set lookup.
                    _selectedSymbol = -1;
                    OnSymbolUpdated();
                }
            }
        }

        public string SelectedSymbolString
        {
            get => _selectedSymbolString;
            set
            {
                if (_selectedSymbolString != value)
                {
                    _selectedSymbolString = value;
                    NotifyPropertyChanged("SelectedSymbolString");
                }
            }
        }

        public string SelectedSymbolFontFamily
        {
            // Falls back to the name of SelectedFont only while the value is null. The empty
            // string UpdateSymbol stores when there is no symbol does not fall back.
            get => _selectedSymbolFontFamily ?? SelectedFont.FontName;
            set => SetProperty(ref _selectedSymbolFontFamily, value, nameof(SelectedSymbolFontFamily));
        }
        public string SymbolUnicodeCode
        {
            get => _symbolUnicodeCode;
            set
            {
                if (_symbolUnicodeCode != value)
                {
                    _symbolUnicodeCode = value;
                    NotifyPropertyChanged(nameof(SymbolUnicodeCode));

                    // Only text that parses as hex changes the selection. For example, "e9" parses
                    // to 233 and selects it if it is a known glyph, or clears to -1 if not. Text
                    // such as "zz" or "" leaves the selection as it was. The typed text is kept,
                    // because UpdateSymbol only rewrites it when its value differs.
                    if (int.TryParse(_symbolUnicodeCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int hex))
                    {
                        if (UnicodeSets.GliphKeys.Contains(hex))
                            SelectedSymbol = hex;
                        else
                            SelectedSymbol = -1;
                    }
                }
            }
        }

        public FontListItemViewModel SelectedRecentSymbolFontListItem
        {
            get => _selectedSymbolFontListItem;
            // When this font item changes, the callback given to SetProperty redraws the last
            // symbol with the new font.
            set => SetProperty(ref _selectedSymbolFontListItem, value, () => UpdateSymbol(_lastSymbolSet, value), nameof(SelectedRecentSymbolFontListItem));
        }

        public string UnicodeSymbolName
        {
            get => _unicodeSymbolName;
            set
            {
                if (_unicodeSymbolName != value)
                {
                    _unicodeSymbolName = value;
                    NotifyPropertyChanged("UnicodeSymbolName");
                }
            }
        }

        public UnicodeSets UnicodeSets
        {
            get
            {
                // Recreated on demand if it was set to null. SelectedUnicodeSetItem and
                // SetSelectedUnicodeSetItem read the field directly, so they bypass this.
                if (_unicodeSets == null)
                    _unicodeSets = new UnicodeSets();

                return _unicodeSets;
            }
            set => _unicodeSets = value;
        }

        public FontListItemViewModel SelectedFont
        {
            // With nothing set, each read builds a new Arial item; that item is not stored, so
            // _selectedFont stays null.
            get => _selectedFont ?? new FontListItemViewModel("Arial", FontListItemViewModel.EFontListItemType.RegularFont, Controls.SideBars.ThemesSideBar.FontScriptType.Latin, FontListItemViewModel.EFontListItemCollection.RegularFonts);
            set
            {
                // Null is ignored, so once a font is chosen it cannot be cleared.
                if (value == null)
                    return;

                if (_selectedFont == null || !_selectedFont.Equals(value))
                {
                    _selectedFont = value;
                    NotifyPropertyChanged("SelectedFont");
                    // The font load is built as an unstarted task and started from the dispatcher
                    // at ApplicationIdle priority. As a result, SetFont runs on a pool thread
                    // after pending UI work. The lambda reads _selectedFont when it runs, not when
                    // it is queued.
                    Task tsk = new Task( () =>
                    {
                        UnicodeSets.SetFont(_selectedFont.FontName);
                    });
                    EldaNix.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                     {
                         tsk.Start();
                     }));
                }
            }
        }

        public UnicodeSetItem SelectedUnicodeSetItem
        {
            get
            {
                // On first read, the selection falls back to the first set in the list and stores
                // it.
                if (_selectedUnicodeSetItem == null)
                    _selectedUnicodeSetItem = _unicodeSets.UnicodeSetItems[0];

                return _selectedUnicodeSetItem;
            }
            set
            {
                if (_selectedUnicodeSetItem != value)
                {
                    _selectedUnicodeSetItem = value;
                    NotifyPropertyChanged("SelectedUnicodeSetItem");

                    if (_selectedUnicodeSetItem != null)
                    {
                        // Picking a set jumps to its first code point. SetSelectedUnicodeSetItem
                        // then finds the same set, so no second notification follows.
                        SelectedSymbol = _selectedUnicodeSetItem.SetStart;
                    }
                }
            }
        }
        protected virtual void OnSymbolUpdated()
        {
            SymbolUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateSymbol(int newSymbol, FontListItemViewModel fontListItem)
        {
            // Recorded before the null check, so a later font change can still redraw this symbol.
            _lastSymbolSet = newSymbol;

            if (fontListItem == null)
                return;

            bool forceUpdate = false;

            // A code string that is null or not valid hex forces it to be rewritten below.
            if (!GetHex(_symbolUnicodeCode, out int codeAsHex))
                forceUpdate = true;

            // For example, code "e9" with symbol 233 is kept as typed, while code null with symbol
            // 0x263A becomes "263A". The field and notification are used instead of the setter, so
            // the code is not parsed again and the selection is not reset. A symbol of 0 skips
            // both this block and the clear below.
            if (newSymbol > 0 && (codeAsHex != newSymbol || forceUpdate))
            {
                _symbolUnicodeCode = newSymbol.ToString("X4");
                NotifyPropertyChanged("SymbolUnicodeCode");
            }

            // A negative symbol clears the name, string and family but leaves the hex text
            // untouched.
            if (newSymbol < 0)
            {
                UnicodeSymbolName = string.Empty;
                SelectedSymbolString = string.Empty;
                SelectedSymbolFontFamily = string.Empty;
                return;
            }

            UnicodeSymbolName = UnicodeSets.GetSymbolName(newSymbol);
            // A code point above FFFF becomes a two-char surrogate pair here.
            SelectedSymbolString = char.ConvertFromUtf32(newSymbol);
            SelectedSymbolFontFamily = fontListItem.FontName;
        }

        private void SetSelectedUnicodeSetItem(int symbol)
        {
            try
            {
                // First throws when no set contains the symbol, as with -1; the empty catch then
                // keeps the previous set. The field is written directly, so the property setter
                // does not jump the selection to the set's start.
                UnicodeSetItem unicodeSetItem = _unicodeSets.UnicodeSetItems.First(item => item.SetStart <= symbol && item.SetEnd >= symbol);

                if (_selectedUnicodeSetItem != unicodeSetItem)
                {
                    _selectedUnicodeSetItem = unicodeSetItem;
                    NotifyPropertyChanged("SelectedUnicodeSetItem");
                }
            }
            catch { }
        }

        private bool GetHex(string strHex, out int hex)
        {
            return int.TryParse(strHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hex);
        }

        /// <summary>
        /// Built once per view model. The list order is the display order. The optional hyphen uses
        /// the SoftHyphen kind and every other entry uses Text. The space entries have an empty
        /// display text.
        /// </summary>
        private static ReadOnlyCollection<SpecialCharacterItem> CreateSpecialCharacters()
        {
            return new List<SpecialCharacterItem>
            {
                TextItem("—", "—", nameof(SharedStrings.InsertSymbol_SpecialCharacter_EmDash), "Em Dash", "Ctrl+Alt+Num -"),
                TextItem("–", "–", nameof(SharedStrings.InsertSymbol_SpecialCharacter_EnDash), "En Dash", "Ctrl+Num -"),
                TextItem("‑", "‑", nameof(SharedStrings.InsertSymbol_SpecialCharacter_NonbreakingHyphen), "Nonbreaking Hyphen", "Alt+Shift+_"),
                new SpecialCharacterItem("¬", "¬", GetSharedString(nameof(SharedStrings.InsertSymbol_SpecialCharacter_OptionalHyphen), "Optional Hyphen"), "Alt+Ctrl+-", SpecialCharacterInsertionKind.SoftHyphen),
                TextItem("\u2003", string.Empty, nameof(SharedStrings.InsertSymbol_SpecialCharacter_EmSpace), "Em Space", string.Empty),
                TextItem("\u2002", string.Empty, nameof(SharedStrings.InsertSymbol_SpecialCharacter_EnSpace), "En Space", string.Empty),
                TextItem("\u2005", string.Empty, nameof(SharedStrings.InsertSymbol_SpecialCharacter_QuarterEmSpace), "1/4 Em Space", string.Empty),
                TextItem("\u00A0", "°", nameof(SharedStrings.InsertSymbol_SpecialCharacter_NonbreakingSpace), "Nonbreaking Space", "Ctrl+Shift+Space"),
                TextItem("©", "©", nameof(SharedStrings.InsertSymbol_SpecialCharacter_Copyright), "Copyright", string.Empty),
                TextItem("®", "®", nameof(SharedStrings.InsertSymbol_SpecialCharacter_Registered), "Registered", "Alt+Ctrl+R"),
                TextItem("™", "™", nameof(SharedStrings.InsertSymbol_SpecialCharacter_Trademark), "Trademark", "Alt+Ctrl+T"),
                TextItem("§", "§", nameof(SharedStrings.InsertSymbol_SpecialCharacter_Section), "Section / Department", string.Empty),
                TextItem("¶", "¶", nameof(SharedStrings.InsertSymbol_SpecialCharacter_Paragraph), "Paragraph", string.Empty),
                TextItem("…", "…", nameof(SharedStrings.InsertSymbol_SpecialCharacter_Ellipsis), "Ellipsis", "Alt+Ctrl+."),
                TextItem("‘", "‘", nameof(SharedStrings.InsertSymbol_SpecialCharacter_SingleOpeningQuote), "Single Opening Quote", "Ctrl+` , `"),
                TextItem("’", "’", nameof(SharedStrings.InsertSymbol_SpecialCharacter_SingleClosingQuote), "Single Closing Quote", "Ctrl+' , '"),
                TextItem("“", "“", nameof(SharedStrings.InsertSymbol_SpecialCharacter_DoubleOpeningQuote), "Double Opening Quote", "Ctrl+` , \""),
                TextItem("”", "”", nameof(SharedStrings.InsertSymbol_SpecialCharacter_DoubleClosingQuote), "Double Closing Quote", "Ctrl+' , \"")
            }.AsReadOnly();
        }

        private static SpecialCharacterItem TextItem(string text, string displayText, string nameResourceKey, string fallbackName, string shortcutText)
        {
            return new SpecialCharacterItem(
                text,
                displayText,
                GetSharedString(nameResourceKey, fallbackName),
                shortcutText,
                SpecialCharacterInsertionKind.Text);
        }

        private static string GetSharedString(string resourceKey, string fallback)
        {
            // The lookup uses the current UI culture, and the English fallback is used when no
            // resource has this key.
            return SharedStrings.ResourceManager.GetString(resourceKey) ?? fallback;
        }

        private bool CanInsertSpecialCharacter(object parameter)
        {
            // Enables the command only for SpecialCharacterItem parameters.
            return parameter is SpecialCharacterItem;
        }

        private void InsertSpecialCharacter(object parameter)
        {
            if (!(parameter is SpecialCharacterItem item))
            {
                return;
            }

            // Only the item's Text and InsertionKind travel in the request; InsertSymbolManager
            // relays it onward.
            InsertSpecialCharacterRequested?.Invoke(
                    this,
                    new InsertSpecialCharacterEventArgs(
                        new InsertSpecialCharacterRequest(item.Text, item.InsertionKind)));
        }

        private void OpenCharacterMap(object parameter)
        {
            try
            {
                // UseShellExecute lets the shell resolve the program name. Any launch failure is
                // swallowed silently.
                Process.Start(new ProcessStartInfo("charmap.exe") { UseShellExecute = true });
            }
            catch
            {
            }
        }
    }
}
