/*
 * Holds the outcome of a query translation: SQL text, errors, a type code, and metadata recording
 * which keyword and value entries were tied to each field. Callers look up entries by field name.
 * Entries filed under "ANY" count for every field, but they are returned only on request or when
 * "any" is asked for. Missing constructor arguments become empty collections.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using OfficeSuite.Mail.QueryLanguage.Mail;
using OfficeSuite.Mail.QueryLanguage.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.QueryLanguage
{
    public class SqlQueryVisitorResult
    {
        public SqlQueryVisitorResult(string query, IEnumerable<string> errors, int searchQueryType, SqlStringVisitorMetadata? metadata = default)
        {
            Query = query;
            Errors = errors;
            // Null metadata becomes an empty instance, so Metadata is never null.
            Metadata = metadata ?? new();
            SearchQueryType = searchQueryType;
        }

        public string Query { get; }
        public IEnumerable<string> Errors { get; }
        public SqlStringVisitorMetadata Metadata { get; }
        public int SearchQueryType { get; }
    }

    public class SqlStringVisitorMetadata
    {
        /// <summary>
        /// The lookups below treat entries filed under the literal field "ANY" as matching every
        /// requested field.
        /// </summary>
        private readonly List<FieldValueMap> keywordsMap;
        private readonly List<FieldValueMap> valuesMap;

        public IReadOnlyDictionary<Guid, SpecialKeywords> Parameters { get; }

        internal SqlStringVisitorMetadata(List<FieldValueMap>? keywordsMap = null, List<FieldValueMap>? valuesMap = null, Dictionary<Guid, SpecialKeywords>? parameters = null)
        {
            this.keywordsMap = keywordsMap ?? new();
            this.valuesMap = valuesMap ?? new();
            this.Parameters = parameters ?? new();
        }

        public IEnumerable<string> GetKeywords(params string[] fields)
        {
            return this.GetFromMap<string>(this.keywordsMap, false, fields);
        }

        public IEnumerable<string> GetKeywordsAnyIncluded(params string[] fields)
        {
            return this.GetFromMap<string>(this.keywordsMap, true, fields);
        }

        public bool ContainsKeyword(string key)
        {
            // The key is compared exactly, with no lowercasing, and the method returns true
            // whenever any entry is filed under "ANY", whatever the key.
            return this.keywordsMap.Where(x => x.Field == key || x.Field == "ANY").Any();
        }

        public List<string> GetFields(bool includeAny)
        {
            var fields = this.keywordsMap.Select(x => x.Field).Distinct().ToList();
            if (!includeAny)
            {
                // Distinct leaves at most one "ANY", so a single Remove drops it.
                fields.Remove("ANY");
            }
            return fields;
        }

        public IEnumerable<TValue> GetValues<TValue>(params string[] fields)
        {
            return this.GetFromMap<TValue>(this.valuesMap, false, fields);
        }

        public IEnumerable<TValue> GetValuesAnyIncluded<TValue>(params string[] fields)
        {
            return this.GetFromMap<TValue>(this.valuesMap, true, fields);
        }

        private IEnumerable<TValue> GetFromMap<TValue>(List<FieldValueMap> map, bool includeAny, params string[] fields)
        {
            List<TValue> values = new();
            // Null or empty fields returns every value in the map.
            if (fields != null && fields.Length > 0)
            {
                // Requested names are lowercased and then matched exactly against stored fields.
                // Example: with entries (subject, a) and (ANY, b), GetKeywords("Subject") yields
                // [a], while GetKeywordsAnyIncluded("Subject") or GetKeywords("any") also yields
                // b.
                fields = fields.Select(x => x.ToLower()).ToArray();
                values = map.Where(x => includeAny || fields.Contains("any") ? 
                    (fields.Contains(x.Field) || x.Field == "ANY") :
                    fields.Contains(x.Field)).Select(x => (TValue)x.Value).ToList();
            }
            else
            {
                // The cast throws InvalidCastException when a stored Value is not a TValue.
                values = map.Select(x => (TValue)x.Value).ToList();
            }
            return values;
        }
    }

    internal class FieldValueMap
    {
        public FieldValueMap(string field, object value)
        {
            Field = field;
            Value = value;
        }

        public string Field { get; }
        public object Value { get; }
    }
}
