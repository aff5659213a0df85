/*
 * Gives each address a profile color and each name short initials. The color comes from a fixed
 * list of ten frozen brushes, indexed by the absolute value of the address's stable hash code
 * modulo the list size, so the same address always maps to the same brush. The initials come from
 * a chain of regular expressions, with a fallback to the local part of an email address.
 */
using OfficeSuite.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Wpf.Utils
{
    public class ProfileUtils : IProfileUtils
    {
        private static List<SolidColorBrush> profileColors;

        static ProfileUtils() {
            profileColors = new List<SolidColorBrush>
            {
                new SolidColorBrush(Color.FromRgb(0xfe, 0xa5, 0xa7)),
                new SolidColorBrush(Color.FromRgb(0xb0, 0xd5, 0xf5)),
                new SolidColorBrush(Color.FromRgb(0x91, 0xb7, 0xc7)),
                new SolidColorBrush(Color.FromRgb(0x5c, 0xac, 0xdf)),
                new SolidColorBrush(Color.FromRgb(0xb9, 0xc2, 0xf8)),
                new SolidColorBrush(Color.FromRgb(0xf0, 0xc2, 0xc7)),
                new SolidColorBrush(Color.FromRgb(0x79, 0x93, 0xa1)),
                new SolidColorBrush(Color.FromRgb(0x88, 0xa9, 0xd1)),
                new SolidColorBrush(Color.FromRgb(0xcf, 0xb2, 0xe9)),
                new SolidColorBrush(Color.FromRgb(0xf7, 0xc6, 0xa9))
            };

            foreach (var brush in profileColors)
            {
                // Frozen brushes are read-only and can be shared across threads and callers.
                brush.Freeze();
            }
        }

        public SolidColorBrush GetProfileColorBrush(string address)
        {
            if (address == null)
            {
                // A null address always gets the first brush.
                return profileColors[0];
            }

            return profileColors[Math.Abs(address.GetStableHashCode()) % profileColors.Count];
        }

        /// <summary>
        /// Example: "John Smith Jr." loses its period, then the suffix, giving "John Smith", then
        /// "JS". "Madonna" does not match the initials pattern, stays longer than two characters,
        /// and becomes "M". "J Smith" also fails the pattern, because a one-letter first token is
        /// not followed by further letters, and becomes "J". An empty name returns "".
        /// </summary>
        public string ExtractInitialsFromName(string name)
        {
            // remove all punctuation, symbols, separators and numbers (Unicode "P", "S", "C" and "N" categories)
            var retVal = Regex.Replace(name, @"[\p{P}\p{S}\p{C}\p{N}]+", "");
            // convert all sequences of spaces to one regular space
            retVal = Regex.Replace(retVal, @"\p{Z}+", " ");
            // remove generational suffixes, if any
            retVal = Regex.Replace(retVal.Trim(), @"\s+(?:[JS]R|I{1,3}|I[VX]|VI{0,3})$", "", RegexOptions.IgnoreCase);
            // extract initials (first letter of first token + first letter of last token)
            retVal = Regex.Replace(retVal, @"^(\p{L})\p{L}+\s+(\p{L})(?:\p{L}+.*)", "$1$2").Trim();

            // More than two characters means the initials pattern did not match, so only the first
            // letter is kept.
            if (retVal.Length > 2)
            {
                retVal = retVal.Substring(0, 1);
            }
            else if (retVal.Length < 2 && name.Length >= 2)
            {
                // try to get initials from email address
                var regex = new Regex(@"(\S*)@\S*\.\S*");
                var matches = regex.Matches(name);
                if (matches.Count > 0 && matches[0].Groups.Count > 1)
                {
                    var value = matches[0].Groups[1];
                    var nameParts = value.Value.Split('.');
                    if (nameParts.Any())
                    {
                        retVal = nameParts.First().Substring(0, 1);
                    }
                }
            }

            if (retVal != null && retVal.Length > 2)
            {
                retVal = name.Substring(0, 1);
            }

            // The result is upper-cased invariantly, so "js" and "JS" come out the same.
            return retVal?.ToUpperInvariant() ?? "NA";
        }
    }
}
