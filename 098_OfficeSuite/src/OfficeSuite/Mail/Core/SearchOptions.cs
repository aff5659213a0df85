/*
 * Turns free search text into keywords, then uses them to find matches in text and to build a
 * regex pattern string. Setting SearchText re-extracts the keywords at once and drops the cached
 * regex, so GetMatches rebuilds the regex from the new keywords on its next call. Keywords are
 * quoted phrases first, then the remaining words after punctuation becomes spaces. The mail
 * address query ignores the keywords and matches the whole text against the chosen columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Storage.Data;
using OfficeSuite.Mail.Core.Enums;
using System.Text.RegularExpressions;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Translators;
using System.Linq.Expressions;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Core
{
    public class SearchOptions
    {
        // Characters to use to split the search config - strip these from the terms:
        const string TextSeparators = "!#$%&'()*+,-./:;?@[\\]^_ ";

        private string searchText;
        private Regex matchRegex;
        private List<string> keywords = new List<string>();

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                if (searchText != value)
                {
                    matchRegex = null;
                    searchText = value;
                    keywords = ExtractKeywords();
                }
            }
        }

        public LogicalOperator LogicalOperator { get; set; }

        public OfficeSuite.Mail.Core.Enums.SearchColumns Columns { get; set; }

        /// <summary>
        /// Returns a list of free text match results for the SearchText
        /// </summary>
        public MatchCollection GetMatches(string text, string column)
        {
            // Stays null when there are no keywords, for example when SearchText is null or empty,
            // so callers must check for it.
            MatchCollection matches = null;

            var keywords = this.GetKeywords();
            if (keywords.Count() > 0)
            {
                // The regex is built once and reused until SearchText changes. The lookbehind
                // makes each match start at a word start but not end at one, so mail matches
                // inside mailbox but not inside email. Alternatives are tried in keyword order, so
                // a quoted phrase listed first wins over its own first word at the same spot.
                if (matchRegex == null)
                {
                    //Build Regex to match words in brackets:
                    string pattern = @"(?<!\p{L})(" + string.Join("|", keywords.Select(Regex.Escape)) + ")";
                    matchRegex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                }
                matches = matchRegex.Matches(text);
            }

            return matches;
        }

        public IEnumerable<string> GetKeywords()
        {
            return this.keywords;
        }

        private List<string> ExtractKeywords()
        {
            List<string> keywords = new List<string>();
            if (!string.IsNullOrEmpty(this.SearchText))
            {
                /// Get all items quoted
                var quotes = new List<string>();
                // The lazy group takes the text between each pair of quotes; a lone trailing quote
                // is not captured here and is stripped later with the other quotes. Blank quoted
                // items are skipped.
                var quotedMatches = new Regex("\"(.*?)\"").Matches(this.SearchText);
                if (quotedMatches.Count > 0 && quotedMatches[0].Groups.Count > 1)
                {
                    foreach (Match m in quotedMatches)
                    {
                        var quotedItem = m.Groups[1].Value.Trim();
                        if (!string.IsNullOrEmpty(quotedItem))
                        {
                            quotes.Add(quotedItem);
                        }
                    }
                    keywords.AddRange(quotes);
                }

                string remainingText = this.SearchText;
                // For the text "big report" big, the phrase is removed and only a pair of quotes
                // plus big remains, so the keywords become big report, then big.
                foreach (string phrase in quotes)
                {
                    // Every occurrence of the whole phrase that is not part of a longer word is
                    // removed, quoted or not, so its words do not come back as separate keywords.
                    remainingText = Regex.Replace(remainingText, @"(?<!\p{L})" + Regex.Escape(phrase) + @"(?!\p{L})", "");
                }

                remainingText = NormalizeSearchText(remainingText);
                // Normalization keeps double quotes and apostrophes, so stray quotes are removed
                // here while apostrophes stay inside words, keeping don't as one keyword.
                remainingText = remainingText.Replace("\"", "");
                var results = new List<string>();
                if (remainingText != null)
                {
                    // Only spaces split, and duplicates are kept, so a a yields two keywords.
                    results = remainingText.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
                
                foreach (var remaining in results)
                {
                    keywords.Add(remaining.Trim());
                }
            }

            return keywords;
        }

        private string NormalizeSearchText(string text)
        {
            string normalized = string.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                // Replaces each Unicode punctuation character except double quote and apostrophe
                // with a space, so foo-bar.baz becomes three words. Symbols such as + or $ are not
                // punctuation and stay, so c++ is one keyword.
                normalized = Regex.Replace(text, @"[\p{P}-[\""']]", " ");
            }
            return normalized;
        }

        public string GetRegexJavascript()
        {
            var keywords = this.GetKeywords();
            string pattern = string.Empty;
            // Same pattern that GetMatches builds, returned as a string, and empty rather than
            // null when there are no keywords.
            if (keywords.Count() > 0)
            {
                //Build Regex to match words in brackets:
                pattern = @"(?<!\p{L})(" + string.Join("|", keywords.Select(Regex.Escape)) + ")";
            }
            return pattern;
        }

        public IQuery<MailAddress> ToMailAddressQuery()
        {
            Query<MailAddress> query = new Query<MailAddress>();
            // Deleted addresses are always excluded; with empty SearchText this is the only
            // condition.
            query.Where(a => a.IsDeleted == false);

            if (!string.IsNullOrEmpty(this.SearchText))
            {
                // Any other LogicalOperator value adds no text condition.
                if (LogicalOperator == LogicalOperator.And)
                {
                    // And adds a separate Where per selected column, while Or below merges the
                    // column predicates with OrElse into a single Where. Both lowercase each side
                    // and test the whole SearchText as a substring, and any column other than Name
                    // or Address throws NotSupportedException.
                    foreach (var flag in Columns.GetFlagValues())
                    {
                        if (flag == SearchColumns.Name)
                        {
                            query.Where(m => m.Name.ToLower().Contains(this.SearchText.ToLower()));
                        }
                        else if (flag == SearchColumns.Address)
                        {
                            query.Where(m => m.Address.ToLower().Contains(this.SearchText.ToLower()));
                        }
                        else
                        {
                            throw new NotSupportedException("Column '" + flag.ToString() + "' is not supported.");
                        }
                    }
                }
                else if (LogicalOperator == LogicalOperator.Or)
                {
                    var predicates = new List<Expression<Func<MailAddress, bool>>>();
                    foreach (var flag in Columns.GetFlagValues())
                    {
                        if (flag == SearchColumns.Name)
                        {
                            predicates.Add(m => m.Name.ToLower().Contains(this.SearchText.ToLower()));
                        }
                        else if (flag == SearchColumns.Address)
                        {
                            predicates.Add(m => m.Address.ToLower().Contains(this.SearchText.ToLower()));
                        }
                        else
                        {
                            throw new NotSupportedException("Column '" + flag.ToString() + "' is not supported.");
                        }
                    }

                    query.Where(predicates.CombinePredicates(Expression.OrElse));
                }
            }

            return query;
        }
    }
}
