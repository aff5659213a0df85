/*
 * Turns a query object into a parameterized SQLite command. A subclass fixes QueryType, and
 * Translate writes the head clause for that kind. The filter translator then appends WHERE/AND
 * conditions and collects their parameters, and the sort translator appends ordering. The helper
 * translators are fields, so they are reused across every Translate call on one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Data.SQLite;
using System.Text;
using System.Linq;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage.Translators
{
    internal abstract class QueryTranslator
    {
        protected readonly IEntityMapProvider entityMapProvider;
        protected string tableName = string.Empty;
        private readonly FilterQueryTranslator filterQueryTranslator = new FilterQueryTranslator();
        private readonly SortQueryTranslator sortQueryTranslator = new SortQueryTranslator();
        private readonly SelectExpressionTranslator selectExpressionTranslator = new SelectExpressionTranslator();
  
        protected abstract QueryType QueryType { get; }

        public QueryTranslator(IEntityMapProvider entityMapProvider)
        {
            this.entityMapProvider = entityMapProvider;
        }

        public SQLiteCommand Translate<TSource>(IQuery<TSource> query)
        {
            // None is rejected before any mapping lookup or SQL is built.
            if (QueryType == QueryType.None)
            {
                throw new InvalidOperationException(string.Format("Cannot translate QueryType '{0}'.", QueryType));
            }

            var stringBuilder = new StringBuilder();
            // Returns null when TSource is a value type or string. The Select branch is the only
            // one that checks for that null.
            EntityMapping<TSource> entityMapping = entityMapProvider.GetMapping<TSource>();

            if (QueryType == QueryType.Count)
            {
                stringBuilder.Append("SELECT " + QueryType.GetDescription() + "(Id) FROM \"" + entityMapping.Table + "\"");
            }
            else if (QueryType == QueryType.Select)
            {
                // Without a mapping, the table name comes from the tableName field.
                var tableNameToUse = entityMapping != null ? entityMapping.Table : tableName;
                // A mapped type with an empty tableName lists all mapped columns. Otherwise the
                // query's SelectExpression is translated into the select list.
                var selectClauseToUse = (entityMapping != null && string.IsNullOrEmpty(tableName)) ? string.Join(", ", entityMapping.Columns) : selectExpressionTranslator.Translate(query.SelectExpression);
                stringBuilder.Append(QueryType.GetDescription() + " " + selectClauseToUse + " FROM \"" + tableNameToUse + "\"");
            }
            else if (QueryType == QueryType.Delete)
            {
                stringBuilder.Append(QueryType.GetDescription() + " FROM \"" + entityMapping.Table + "\"");
            }
            else
            {
                throw new NotSupportedException(string.Format("QueryType '{0}' is not supported.", QueryType));
            }

            // Appends to the same builder after the head clause, so the condition text follows the
            // FROM part and comes before the sort text.
            filterQueryTranslator.Translate(query.FilterExpressions, stringBuilder);
            sortQueryTranslator.Translate(query.SortExpressions, stringBuilder);

            stringBuilder.Append(";");

            var result = new SQLiteCommand(stringBuilder.ToString());
            // The filter translator resets its parameter list on each Translate call, so only this
            // query's values are attached.
            result.Parameters.AddRange(filterQueryTranslator.Parameters.ToArray());

            return result;
        }
    }
}
