using System;
using System.Collections.Generic;
using System.Windows.Controls;
using MiraLor.Exceptions;
using QuareFen.Localization.Resources;

namespace MiraLor.Utils
{
    /// <summary>
    /// Reads the page ranges typed for printing, exporting or extracting pages, such as "1-3, 5, 8-6":
    /// comma-separated pages and "from-to" spans of 1-based page numbers, each page written as the
    /// document shows it and turned into its number by the caller's parser.
    /// </summary>
    public static class CustomRangeParser
    {
        /// <summary>
        /// A span may run backwards ("8-6"); it is kept as typed. Empty text gives no ranges, or
        /// throws when throwIfEmpty is set; an unreadable page throws CustomRangeParsingException.
        /// </summary>
        public static List<PageRange> ParseCustomRange(string text, Func<string, string> parsePageNumber, bool throwIfEmpty)
        {
            var ranges = new List<PageRange>();
            foreach (string part in (text ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (string.IsNullOrWhiteSpace(part))
                    continue;

                string[] ends = part.Split('-');
                if (ends.Length > 2)
                    throw new CustomRangeParsingException(SharedStrings.InvalidPageRangeMessage);

                int from = ParsePage(ends[0], parsePageNumber);
                int to = ends.Length == 2 ? ParsePage(ends[1], parsePageNumber) : from;
                ranges.Add(new PageRange(from, to));
            }

            if (throwIfEmpty && ranges.Count == 0)
                throw new CustomRangeParsingException(SharedStrings.InvalidPageRangeMessage);

            return ranges;
        }

        /// <summary>
        /// The 0-based indices of the range's pages in ascending order, whichever way the range runs:
        /// 3-5 and 5-3 both give 2, 3, 4.
        /// </summary>
        public static List<int> GetPageNumbersFromPageRange(PageRange range)
        {
            int first = Math.Min(range.PageFrom, range.PageTo);
            int last = Math.Max(range.PageFrom, range.PageTo);
            var pages = new List<int>();
            for (int page = first; page <= last; page++)
                pages.Add(page - 1);
            return pages;
        }

        private static int ParsePage(string page, Func<string, string> parsePageNumber)
        {
            string number = parsePageNumber(page.Trim());
            if (!int.TryParse(number, out int result) || result < 1)
                throw new CustomRangeParsingException(SharedStrings.InvalidPageRangeMessage);
            return result;
        }
    }
}
