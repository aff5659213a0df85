/*
 * Splits a text around a search string for highlighted display: the parameter picks the part
 * before the match (0), the match itself (1) or the part after it (2).
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Spreadsheet.ValueConverters
{
    class SearchTextSplitConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
            {
                return string.Empty;
            }
            string completeText = values[0] as string;
            string searchText = values[1] as string;
            // Parameter must be a string holding a number; values other than 0, 1 or 2 return the
            // text unchanged.
            int prop = int.Parse(parameter as string);
            // With no search text, every part is the whole text.
            if (string.IsNullOrEmpty(searchText))
            {
                return completeText;
            }

            string retStr = completeText;
            // Only the search string is upper-cased; matching is case-sensitive against the text
            // as given.
            searchText = searchText.ToUpper();
            string[] spliters = new string[] { searchText};
            switch (prop)
            {
                // For text ABCDEF and search cd: part 0 is AB, part 1 is CD, part 2 is EF. Without
                // a match, parts 0 and 2 return the whole text.
                case 0:
                    if (completeText.StartsWith(searchText))
                    {
                        retStr = string.Empty;
                    }
                    else
                    {
                        retStr = completeText.Split(spliters, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    }

                    break;
                case 1:
                    retStr = searchText;
                    break;
                case 2:
                    int matchIndex = completeText.IndexOf(searchText, StringComparison.Ordinal);
                    if (matchIndex < 0)
                    {
                        retStr = completeText;
                    }
                    else
                    {
                        // The text after the first match.
                        retStr = completeText.Substring(matchIndex + searchText.Length);
                    }

                    break;
            }

            return retStr;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
