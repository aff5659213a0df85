/*
 * Holds one page's search matches together with whether that page had any text at all.
 */
using PDF;
using System.Collections.Generic;

namespace PDF.Controls
{
    public class SearchResults
    {
        public SearchResults(IReadOnlyList<ContentRange> mathces, bool textFound)
        {
            Matches = mathces;
            TextFound = textFound;
        }

        public IReadOnlyList<ContentRange> Matches { get; }

        public bool TextFound { get; }
    }
}
