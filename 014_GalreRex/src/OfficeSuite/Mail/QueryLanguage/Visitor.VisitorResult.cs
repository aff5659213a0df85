/*
 * Bundles a query string, its error messages and a keyword map into one object whose properties
 * are read-only after construction.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.QueryLanguage
{
    public class VisitorResult
    {
        public VisitorResult(string query, IEnumerable<string> errors, Dictionary<string, IEnumerable<string>> keywordsMap = null)
        {
            Query = query;
            Errors = errors;
            // A null or omitted map becomes an empty dictionary, so readers of KeywordsMap need no
            // null check.
            KeywordsMap = keywordsMap ?? new Dictionary<string, IEnumerable<string>>();
        }

        public string Query { get; }
        public IEnumerable<string> Errors { get; }
        public Dictionary<string, IEnumerable<string>> KeywordsMap { get; }
    }
}
