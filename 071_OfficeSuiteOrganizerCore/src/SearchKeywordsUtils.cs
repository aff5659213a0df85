/*
 * Turns free search text into keywords and builds regular expressions that find those keywords in
 * text. GetKeywords first pulls out quoted phrases, keeping each phrase as one keyword. It then
 * splits the remaining text into single words after turning non-word characters into spaces.
 * NormalizeKeywords applies the same cleanup to a given list. GetRegexJavascript and GetMatches
 * share BuildRegexString, which joins the keywords as alternatives that must not follow a letter
 * or digit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace OfficeSuite.Organizer.Core
{
    public static class SearchKeywordsUtils
    {
        public static List<string> GetKeywords(string searchText)
        {
            List<string> searchedKeyWords = new List<string>();
            if (!string.IsNullOrEmpty(searchText))
            {
                List<string> phrases = new List<string>();
                // The lazy .*? stops at the next quote, so the text "a b" c "d" yields the two
                // phrases "a b" and "d", not one span running from the first quote to the last.
                MatchCollection matches = new Regex("\"(.*?)\"").Matches(searchText);
                if (matches.Count > 0 && matches[0].Groups.Count > 1)
                {
                    foreach (Match match in matches)
                    {
                        string matchValue = match.Groups[1].Value.Trim();
                        var processedPhrase = ProcessPhrase(matchValue);
                        if (!string.IsNullOrWhiteSpace(processedPhrase))
                        {
                            phrases.Add(processedPhrase);
                        }
                        // Removing the matched text, quotes included, keeps a phrase's words from
                        // being added again as single keywords.
                        searchText = searchText.Replace(match.Value, string.Empty);
                    }

                    searchedKeyWords.AddRange(phrases);
                }

                searchText = NormalizeSearchText(searchText);
                // Quotes survive normalization, so splitting on them too drops any unpaired quote
                // left in the text.
                var searchTextList = searchText?.Split(
                                         new[] {" ", "\""}, 
                                         System.StringSplitOptions.RemoveEmptyEntries)
                                     .ToList();
                if (searchTextList != null)
                    foreach (var keyWord in searchTextList)
                    {
                        searchedKeyWords.Add(keyWord.Trim());
                    }
            }

            return searchedKeyWords;
        }

        private static string NormalizeSearchText(string text)
        {
            var normalizedSearchText = string.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                normalizedSearchText = RemoveNonWordCharacters(text);
            }

            return normalizedSearchText;
        }

        private static string RemoveNonWordCharacters(string text)
        {
            var normalizeText = string.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                // This uses character-class subtraction: each character that is neither a word
                // character nor a double or single quote becomes a space. So "it's" stays whole,
                // while "a,b" becomes "a b".
                normalizeText = Regex.Replace(text, @"[^\w-[""']]", " ");
                // \w includes the underscore, so it is turned into a space separately.
                normalizeText = Regex.Replace(normalizeText, "_", " ");
            }

             return normalizeText;
        }

        public static List<string> NormalizeKeywords(IEnumerable<string> keywords)
        {
            var normalizedKeywords = new List<string>();
            if (keywords != null)
            {
                foreach (var keyWord in keywords)
                {
                    if (!string.IsNullOrEmpty(keyWord))
                    {
                        // A keyword wrapped in quotes is handled as a phrase, and its result is
                        // not trimmed afterwards. For example, "\"foo!\"" becomes "foo " with a
                        // trailing space, while the other branch trims.
                        if (keyWord.StartsWith("\"") && keyWord.EndsWith("\""))
                        {
                            normalizedKeywords.Add(ProcessPhrase(keyWord));
                        }
                        else
                        {
                            normalizedKeywords.Add(NormalizeSearchText(keyWord).Trim());
                        }
                    }
                }
            }

            return normalizedKeywords;
        }

        private static string ProcessPhrase(string phrase)
        {
            var processedPhrase = string.Empty;
            if (!string.IsNullOrEmpty(phrase))
            {
                // Whitespace is trimmed before the quotes are stripped, and every leading and
                // trailing quote is removed, so ""x" becomes x.
                processedPhrase = RemoveNonWordCharacters(phrase.Trim().TrimStart('"').TrimEnd('"'));
            }

             return processedPhrase;
        }

        public static string GetRegexJavascript(this IEnumerable<string> keywords)
        {
            var regex = string.Empty;
            if (keywords != null && keywords.Any())
            {
                regex = BuildRegexString(keywords);
            }

            return regex;
        }

        public static MatchCollection GetMatches(this string text, IEnumerable<string> keywords)
        {
            MatchCollection matches = null;

            if (!string.IsNullOrEmpty(text) && keywords != null && keywords.Any())
            {
                // IgnoreCase applies only here. GetRegexJavascript returns the bare pattern and
                // leaves the flags to its caller. Empty text or keywords give null rather than an
                // empty collection.
                Regex matchExpression = new Regex(BuildRegexString(keywords), RegexOptions.IgnoreCase);
                matches = matchExpression.Matches(text);
            }

            return matches;
        }

        private static string BuildRegexString(IEnumerable<string> keywords)
        {
            string regexString = string.Empty;

            if (keywords != null && keywords.Any())
            {
                // Each keyword is escaped here and unescaped again in PrepareKeywordForMatch
                // before it is split, so each token ends up escaped once.
                keywords = keywords.Select(x => Regex.Escape(x));

                // The lookbehind forbids a letter or digit just before a match, so "art" matches
                // in "the art" but not in "start". The end is not bounded, so "art" still matches
                // the start of "artist".
                regexString = @"(?<![\p{L}0-9])(" + string.Join(@"|", keywords.Select(x => PrepareKeywordForMatch(x))) + ")";
                 
            }

            return regexString;
        }
  
        private static string PrepareKeywordForMatch(string keyword)
        {
            // Splits on punctuation and whitespace and joins the tokens with a run of non-letter,
            // non-digit characters. So "new-york" becomes new[^\p{L}0-9]+york, which matches "new
            // york", "new_york" and "new - york".
            var tokens = Regex.Split(Regex.Unescape(keyword), @"[\p{P}\s]").Where(x => !string.IsNullOrEmpty(x)).Select(x => Regex.Escape(x));
            return string.Join("[^\\p{L}0-9]+", tokens);
        }
    }
}
