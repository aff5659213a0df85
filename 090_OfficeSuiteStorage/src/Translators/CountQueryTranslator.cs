/*
 * Fixes the shared translator's query kind to Count, so Translate emits the counting SELECT over
 * Id followed by the filter and sort clauses.
 */
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage.Translators
{
    internal class CountQueryTranslator : QueryTranslator
    {
        public CountQueryTranslator(IEntityMapProvider entityMapProvider) : base(entityMapProvider)
        {
        }

        protected override QueryType QueryType
        {
            get
            {
                return QueryType.Count;
            }
        }
    }
}
