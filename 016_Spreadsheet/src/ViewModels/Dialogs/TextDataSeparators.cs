/*
 * Supplies the choices for a delimited-text dialog and converts between localized labels and the
 * actual separator or line-ending characters. Column separators and line endings are stored as
 * labels, so a selected label must go through StringToSeparator or StringToLineEnding to get real
 * characters. SeparatorCharToString maps a character back to its label. Decimal, thousand and
 * text-qualifier lists hold literal characters.
 */
using OfficeSuite.Localization.Resources;
using System.Collections.Generic;


namespace Spreadsheet.ViewModels.Dialogs
{
    class TextDataSeparators
    {
        public List<string> DecimalSeparators { get; set; }
        public List<string> ThousandSeparators { get; set; }
        public List<string> ColumnSeparators { get; set; }
        public List<string> TextQualifiers { get; set; }
        public List<string> EOLs { get; set; }


        /// <summary>
        /// Tab, semicolon, comma and space map to localized labels; any other character comes back
        /// as itself, so '|' gives "|", and StringToSeparator("|") returns "|" again.
        /// </summary>
        public string SeparatorCharToString(char c)
        {
            switch (c)
            {
                case '\t':
                    return OfficeStrings.ExportTextTab;

                case ';':
                    return OfficeStrings.ExportTextSemicolon;

                case ',':
                    return OfficeStrings.ExportTextComma;

                case ' ':
                    return OfficeStrings.ExportTextSpace;

                default:
                    return c.ToString();
            }
        }

        /// <summary>
        /// Inverse of SeparatorCharToString by exact label comparison; text matching no label, such
        /// as a typed custom separator, passes through unchanged.
        /// </summary>
        public string StringToSeparator(string str)
        {
            if (str == OfficeStrings.ExportTextTab)
                return "\t";
            if (str == OfficeStrings.ExportTextSemicolon)
                return ";";
            if (str == OfficeStrings.ExportTextComma)
                return ",";
            if (str == OfficeStrings.ExportTextSpace)
                return " ";

            return str;
        }

        public TextDataSeparators()
        {
            DecimalSeparators = new List<string>();
            DecimalSeparators.Add(".");  
            DecimalSeparators.Add(",");

            ThousandSeparators = new List<string>();
            ThousandSeparators.Add(",");
            ThousandSeparators.Add(".");
            ThousandSeparators.Add(" ");
            ThousandSeparators.Add("'");

            ColumnSeparators = new List<string>();
            // Labels rather than characters, so the list can be displayed directly.
            ColumnSeparators.Add(OfficeStrings.ExportTextTab);
            ColumnSeparators.Add(OfficeStrings.ExportTextSemicolon);
            ColumnSeparators.Add(OfficeStrings.ExportTextComma);
            ColumnSeparators.Add(OfficeStrings.ExportTextSpace);

            EOLs = new List<string>();
            EOLs.Add(OfficeStrings.WindowsLineEndings);
            EOLs.Add(OfficeStrings.UnixLineEndings);
            EOLs.Add(OfficeStrings.MacLineEndings);

            TextQualifiers = new List<string>();
            TextQualifiers.Add("\"");
            TextQualifiers.Add("'");
        }

        /// <summary>
        /// Unrecognized input is returned as-is, so a caller already holding "\n" gets "\n" back.
        /// </summary>
        internal string StringToLineEnding(string eol)
        {
            if (eol == OfficeStrings.WindowsLineEndings)
                return "\r\n";
            if (eol == OfficeStrings.UnixLineEndings)
                return "\n";
            if (eol == OfficeStrings.MacLineEndings) 
                return "\r";

            return eol;
        }
    }
}
