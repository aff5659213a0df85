/*
 * Select form of QueryTranslator that only fixes the query type to Select. The internal
 * constructor also sets the inherited tableName field, for callers that name the table directly.
 */
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage.Translators
{
    internal class SelectQueryTranslator : QueryTranslator
    {
        #region Constructors
        public SelectQueryTranslator(IEntityMapProvider entityMapProvider)
            : base(entityMapProvider)
        {
        }

        internal SelectQueryTranslator(IEntityMapProvider entityMapProvider, string tableName)
            : base(entityMapProvider)
        {
            this.tableName = tableName;
        }
        #endregion Constructors

        protected override QueryType QueryType => QueryType.Select;
    }
}
