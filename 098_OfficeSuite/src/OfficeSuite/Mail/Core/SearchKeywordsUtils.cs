/*
 * Splits user search text into quoted phrases and single words, turns non-word characters into
 * spaces, and builds a case-insensitive pattern that finds those keywords where a word starts.
 * GetKeywords and NormalizeKeywords produce keyword lists; GetRegexJavascript returns the pattern
 * text and GetMatches runs it. Separators inside a keyword become a pattern for any run of
 * non-letters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace OfficeSuite.Mail.Core
{
    public class SearchKeywordsUtils
    {
        public static List<string> GetKeywords(string searchText)
        {
            var results = new List<string>();

            if (string.IsNullOrEmpty(searchText) == true)
            {
                return results;
            }

            var phrases = new List<string>();

            // The lazy .*? pairs quotes in order, so a text of a "b c" d "e" yields the phrases b
            // c and e.
            var phrasesFinder = new Regex("\"(.*?)\"");
            var phrasesMatches = phrasesFinder.Matches(searchText);

            if (phrasesMatches.Count > 0 && phrasesMatches[0].Groups.Count > 1)
            {
                foreach (Match phraseMatch in phrasesMatches)
                {
                    var rawPhrase = phraseMatch.Groups[1].Value.Trim();

                    var preparedPhrase = ProcessPhrase(rawPhrase);

                    if (!string.IsNullOrWhiteSpace(preparedPhrase))
                    {
                        phrases.Add(preparedPhrase);
                    }

                    // Removing the quoted text keeps its words from being added again as single
                    // keywords; Replace drops every occurrence of that same quoted text.
                    searchText = searchText.Replace(phraseMatch.Value, string.Empty);
                }

                results.AddRange(phrases);
            }

            searchText = NormalizeSearchText(searchText);

            // Double quotes survive normalization, so an unpaired quote left over here acts as a
            // separator and never ends up inside a word.
            var words = searchText?.Split(new[] { " ", "\"" }, System.StringSplitOptions.RemoveEmptyEntries)?.ToList();

            if (words != null)
            {
                foreach (var word in words)
                {
                    results.Add(word.Trim());
                }
            }

            return results;
        }

        private static string NormalizeSearchText(string text)
        {
            var result = string.Empty;

            if (!string.IsNullOrEmpty(text))
            {
                result = RemoveNonWordCharacters(text);
            }

            return result;
        }

        private static string RemoveNonWordCharacters(string text)
        {
            var result = string.Empty;

            if (!string.IsNullOrEmpty(text))
            {
                // Character class subtraction: every non-word character except double quote and
                // apostrophe becomes a space, so don't stays whole while a,b becomes a b.
                result = Regex.Replace(text, @"[^\w-[""']]", " ");
                // \w treats underscore as a word character, so it needs its own replacement.
                result = Regex.Replace(result, @"_", " ");
            }

            return result;
        }

        public static List<string> NormalizeKeywords(IEnumerable<string> keywords)
        {
            var result = new List<string>();

            if (keywords != null)
            {
                foreach (var keyword in keywords)
                {
                    if (!string.IsNullOrEmpty(keyword))
                    {
                        // A quoted keyword is handled as a phrase: quotes stripped and inner
                        // punctuation spaced out, without the outer Trim given to plain keywords.
                        if (keyword.StartsWith("\"") && keyword.EndsWith("\""))
                        {
                            result.Add(ProcessPhrase(keyword));
                        }
                        else
                        {
                            result.Add(NormalizeSearchText(keyword).Trim());
                        }
                    }
                }
            }

            return result;
        }

        private static string ProcessPhrase(string phrase)
        {
            var result = string.Empty;

            if (!string.IsNullOrEmpty(phrase))
            {
                result = RemoveNonWordCharacters(phrase.Trim().TrimStart('\"').TrimEnd('\"'));
            }

            return result;
        }

        public static string GetRegexJavascript(IEnumerable<string> keywords)
        {
            var result = string.Empty;

            if (keywords != null && keywords.Any())
            {
                result = BuildRegexString(keywords);
            }

            return result;
        }

        public static MatchCollection GetMatches(string text, IEnumerable<string> keywords)
        {
            MatchCollection result = null;

            if (!string.IsNullOrEmpty(text) && keywords != null && keywords.Any())
            {
                var regex = new Regex(BuildRegexString(keywords), RegexOptions.IgnoreCase);

                result = regex.Matches(text);
            }

            // Empty text or no keywords gives null, not an empty collection.
            return result;
        }

        private static string BuildRegexString(IEnumerable<string> keywords)
        {
            var result = string.Empty;

            if (keywords != null && keywords.Any())
            {
                // Escaping first makes metacharacters literal; the backslashes it adds are
                // punctuation, so PrepareKeywordForMatch splits on them too, e.g. new york becomes
                // new\ york and then new[^\p{L}]+york.
                keywords = keywords.Select(x => Regex.Escape(x));
                // The lookbehind only allows a match where no letter or digit comes before it, but
                // there is no end check, so car matches inside cars and not inside scar.
                result = @"(?<![\p{L}0-9])(" + string.Join("|", keywords.Select(x => PrepareKeywordForMatch(x))) + @")";
            }

            return result;
        }

        private static string PrepareKeywordForMatch(string keyword)
        {
            var strings = Regex.Split(keyword, @"[\p{P}\s]").Where(x => !string.IsNullOrEmpty(x));
            return string.Join("[^\\p{L}]+", strings);
        }
    }
}
