/*
 * Holds one suggestion line: the suggestion text, an optional search field prefix, their
 * concatenation in FullText, and lazily computed matches of the typed input for highlighting.
 */
using System.Text.RegularExpressions;
using OfficeSuite.Framework.Wpf.Models;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public class SuggestionViewModel : SuggestionViewModelBase
    {
        private readonly string input;
        private string suggestionText;
        private string searchFieldText;
        private string fullText;
        private HighlightMatches suggestionTextMatches;

        public SuggestionViewModel(string suggestionText, string input)
            :this(suggestionText, input, string.Empty)
        {
        }

        /// <summary>
        /// FullText is set once here from the two parts, and later changes to either part leave it
        /// as it is. Field "subject:" and text "report" give "subject:report".
        /// </summary>
        public SuggestionViewModel(string suggestionText, string input, string searchFieldText)
        {
            IsEnabled = true;
            SuggestionText = suggestionText;
            this.input = input ?? string.Empty;
            SearchFieldText = searchFieldText;
            FullText = SearchFieldText + SuggestionText;
        }

        public string SuggestionText
        {
            get => suggestionText;
            set => SetProperty(ref suggestionText, value);
        }

        public string SearchFieldText
        {
            get => searchFieldText;
            set => SetProperty(ref searchFieldText, value);
        }

        public string FullText
        {
            get => fullText;
            set => SetProperty(ref fullText, value);
        }

        public HighlightMatches SuggestionTextMatches
        {
            get
            {
                if (suggestionTextMatches == null)
                {
                    // Built on first read and then cached. Escaping makes the input match
                    // literally, ignoring case, so "a.b" matches "A.B" but not "axb"; empty input
                    // yields only zero-length matches.
                    Regex regex = new Regex(Regex.Escape(input)??"",RegexOptions.IgnoreCase);
                    MatchCollection matches = regex.Matches(SuggestionText);
                    suggestionTextMatches = new HighlightMatches
                    {
                        Collection = matches,
                        HighlightedText = SuggestionText
                    };
                }

                return suggestionTextMatches;
            }
        }
    }
}
