/*
 * Fixes the shared translator's query kind to Delete, so Translate emits a DELETE FROM the mapped
 * table followed by filter and sort clauses.
 */
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage.Translators
{
    internal class DeleteQueryTranslator : QueryTranslator
    {
        public DeleteQueryTranslator(IEntityMapProvider entityMapProvider) : base(entityMapProvider)
        {
        }

        protected override QueryType QueryType
        {
            get
            {
                return QueryType.Delete;
            }
        }
    }
}
