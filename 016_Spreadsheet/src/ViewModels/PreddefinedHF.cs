/*
 * Wraps one header/footer preset for display. The text constructor joins the left, center and
 * right parts into a single marked string, and ExcelLib turns that string into a section. The
 * other constructor takes a section directly. Both constructors derive DisplayText from the
 * section, and eq decides whether another section matches this preset.
 */
using System;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    public class PreddefinedHF
    {
        internal HeaderFooterUISection _data;

        public string DisplayText { get; set; }

        public string Left { get { return _data.Left; } }
        public string Center { get { return _data.Center; } }
        public string Right { get { return _data.Right; } }
        public PreddefinedHF(string left, string center, string right = null)
        {
            // Empty parts are skipped, so left "Page", center "", right "Date" gives
            // "&lPage&rDate".
            String txt = (!string.IsNullOrEmpty(left) ? ("&l" + left) : "");

            if (!string.IsNullOrEmpty(center))
            {
                txt += "&c" + center;
            }

            if (!string.IsNullOrEmpty(right))
            {
                txt += "&r" + right;
            }

            // If the conversion returns null, DisplayText keeps its default value.
            _data = ExcelLib.ConvertHFtoUI(txt);

            if (_data != null)
            {
                DisplayText = ExcelLib.GenerateTitleForHFPreset(_data);
            }
        }

        public PreddefinedHF(HeaderFooterUISection data)
        {
            if (data == null)
            {
                _data = new HeaderFooterUISection();
                // A null section becomes an empty one, and the localized "none" label is used,
                // falling back to "(none)" when no localized label is found.
                DisplayText = OfficeSuite.Localization.Resources.OfficeStrings.phNone ?? "(none)";
                return;
            }
            _data = data;
            DisplayText = ExcelLib.GenerateTitleForHFPreset(_data);
        }

        /// <summary>
        /// When both sides have empty text in all three parts, they count as equal whatever their
        /// formats are. Otherwise every text part and its format must match.
        /// </summary>
        public bool eq(HeaderFooterUISection other)
        {
            //compare 
            if (string.IsNullOrEmpty(_data.Left) && string.IsNullOrEmpty(other.Left) &&
                string.IsNullOrEmpty(_data.Right) && string.IsNullOrEmpty(other.Right) &&
                string.IsNullOrEmpty(_data.Center) && string.IsNullOrEmpty(other.Center))
            {
                return true;
            }

            return _data.Left == other.Left
                 && _data.Center == other.Center
                 && _data.Right == other.Right
                 && _data.LeftFormat.Equals(other.LeftFormat)
                 && _data.CenterFormat.Equals(other.CenterFormat)
                 && _data.RightFormat.Equals(other.RightFormat);
        }
    }
}
