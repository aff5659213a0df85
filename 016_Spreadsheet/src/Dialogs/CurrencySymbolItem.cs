using System;
using System.Globalization;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// An item to be displayed in the CurrencySymbolComboBox.
    /// To make things more lean, instead of
    /// having two lists in Parent now we have one list of this type.
    /// If slightly more memory needed we can as well have two lists
    /// </summary>
    public class CurrencySymbolItem
    {
        public LocaleItem Locale
        {
            get;
            internal set;
        }

        public string Symbol
        {
            get;
            internal set;
        }

        public string DisplayName
        {
            get;
            internal set;
        }

        /// <summary>
        /// 1, 2, 3 of this element in Parent.listItems.
        /// if this element is chosen, this index is used as the first
        /// argument in SetCurrencySymbol().
        /// Typically the Parent.listItems[SelectedIndex].listIndex
        /// should be the same
        /// </summary>
        public int ListIndex
        {
            get;
            internal set;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        public string Tag
        {
            get;
            internal set;
        }

        public bool TagFirst
        {
            get;
            internal set;
        }

        /// <summary>
        /// The locale identifier from which the currency symbol comes.
        /// </summary>
        public string LocaleName
        {
            get;
            internal set;
        }

        /// <summary>
        /// Returns the curency tag from this symbol, or null if none
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string CurrencyTagOf(string code)
        {
            var match = System.Text.RegularExpressions.Regex.Match(code ?? string.Empty, @"\[\$[^\]]*\]");
            return match.Success ? match.Value.ToUpperInvariant() : null;
        }

        /// <summary>
        /// True when the first format section has a "[$" tag before any digit placeholder (0, # or
        /// ?), or has a tag and no placeholder at all; only the part before the first ';' is
        /// inspected.
        /// </summary>
        public static bool TagIsFirst(string code)
        {
            string section = (code ?? string.Empty).Split(';')[0];
            int tag = section.IndexOf("[$", StringComparison.Ordinal);
            int numberPos = section.IndexOfAny(new char[3] { '0', '#', '?' });
            return tag >= 0 && (numberPos < 0 || tag < numberPos);
        }

        /// <summary>
        /// The AutomationId assigned for this item
        /// </summary>
        public string AutomationId => "CurrencySymbol" + IdentityStem + "Item";

        /// <summary>
        /// A "stemmed" identifier for this item... most of the items have a different way to identify them
        /// For example for locale specific symbol we will use the Lcid for most of the items
        /// </summary>
        private string IdentityStem
        {
            get
            {
                // The Lcid is formatted with the invariant culture so the identifier does not vary
                // with the current culture.
                if (Locale != null)
                    return Locale.Lcid.ToString(CultureInfo.InvariantCulture);
                else if (!string.IsNullOrEmpty(LocaleName))
                    return "Entry" + ListIndex.ToString(CultureInfo.InvariantCulture); // other items have different availability with respect to their positions in the control, but their symbol
                else if (ListIndex == 1) // is the same for all so in the control we only have one of each, and we will use the position as identifier
                    return Symbol == "$" ? "Dollar" : "UserSymbol";
                else
                    return (string.IsNullOrEmpty(this.Symbol)) ? "None" : Symbol;
            }
        }

        public CurrencySymbolItem()
        {
        }
    }
}
