/*
 * Turns a Query description into one SQLite SELECT statement string that ends in a semicolon.
 * Build runs four stages in a fixed order (column list and FROM, WHERE, ORDER BY, LIMIT), each
 * appending to the same StringBuilder. Enum column keys are translated to real column names
 * through the map given at construction. Literal values are written inline, while
 * SqlParameter.Next and SqlParameter.Current markers become positional names from DataCommand,
 * numbered by a counter that lives on the instance and restarts with each Build call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace OfficeSuite.Organizer.Data;

public class QueryStringBuilder<TColumns> where TColumns : Enum
{
    private readonly string tableName;
    private readonly IReadOnlyDictionary<TColumns, string> fieldsToColumnNameMap;
    private int parameterIndex;

    public QueryStringBuilder(string tableName, IReadOnlyDictionary<TColumns, string> fieldsToColumnNameMap)
    {
        this.tableName = tableName;
        this.fieldsToColumnNameMap = fieldsToColumnNameMap;
    }

    private int GetCurrentParameterIndex()
    {
        return parameterIndex == -1 ? 0 : parameterIndex;
    }

    public string Build(Query<TColumns> query)
    {
        // Restarting at -1 makes each statement's placeholders begin at @0, matching the parameter
        // slots DataCommand creates.
        parameterIndex = -1;

        var sb = new StringBuilder(100);
        
        BuildSelectStatement(query, sb);
        BuildWhereStatement(query, sb);
        BuildOrderByStatement(query, sb);
        BuildLimitStatement(query, sb);
        
        sb.Append(';');

        return sb.ToString();
    }

    private void BuildSelectStatement(Query<TColumns> query, StringBuilder stringBuilder)
    {
        {
            // SELECT
            stringBuilder.Append("SELECT");
            // SELECT COUNT(
            if (query.IsSelectCount)
            {
                stringBuilder.Append(SqlStringFactory.Space);
                stringBuilder.Append("COUNT");
                stringBuilder.Append(SqlStringFactory.OpeningBracket);
            }
            // SELECT [columns]
            if (query.Columns != null)
            {
                // Requested columns keep the order of query.Columns, and an enum value missing
                // from the map throws KeyNotFoundException.
                int count = query.Columns.Count;
                string[] columnNames = new string[count];
                for (int i = 0; i < count; i++)
                {
                    columnNames[i] = fieldsToColumnNameMap[query.Columns[i]];
                }
                // Both boolean arguments are false inside COUNT( ) and true for a plain select.
                SqlStringFactory.AppendColumnNames(stringBuilder, columnNames, !query.IsSelectCount, !query.IsSelectCount);
            }
            else
            {
                // With no column list, every mapped column is selected, in the dictionary's
                // enumeration order.
                SqlStringFactory.AppendColumnNames(stringBuilder, fieldsToColumnNameMap.Values.ToList(), !query.IsSelectCount, !query.IsSelectCount);
            }
            // SELECT COUNT([columns])
            if (query.IsSelectCount)
            {
                // Closes the COUNT( opened above and adds the space that precedes FROM.
                stringBuilder.Append(SqlStringFactory.ClosingBracket);
                stringBuilder.Append(SqlStringFactory.Space);
            }
        }
        {
            // FROM
            stringBuilder.Append(SqlStringFactory.From);
            SqlStringFactory.AppendTableName(stringBuilder, tableName, true, false);
        }
    }

    private void BuildWhereStatement(Query<TColumns> query, StringBuilder stringBuilder)
    {
        // WHERE
        if (query.WhereClauses.Any())
        {
            // WHERE is written only when there is at least one top-level clause. Clauses are
            // rendered in insertion order, and the AND/OR markers are separate
            // LogicalOperatorClause entries, so this loop adds no separators of its own.
            stringBuilder.Append(SqlStringFactory.Space);

            stringBuilder.Append(SqlStringFactory.Where);

            stringBuilder.Append(SqlStringFactory.Space);

            foreach (var whereClause in query.WhereClauses)
            {
                BuildWhere(stringBuilder, whereClause);
            }
        }
    }
    
    /// <summary>
    /// Dispatches on the concrete clause type and appends its SQL; a clause of any other type
    /// appends nothing. Every branch that meets Next or Current advances or reads the shared
    /// parameterIndex, so placeholder numbers follow the left-to-right order of clauses, including
    /// those inside nested collections.
    /// </summary>
    private void BuildWhere(StringBuilder stringBuilder, WhereClause whereClause)
    {
        if (whereClause is MatchClause<TColumns> matchClause)
        {
            SqlStringFactory.AppendColumnName(stringBuilder, fieldsToColumnNameMap[matchClause.Column], false, true);

            // A null value cannot be compared with the ordinary operators, so only Equal and
            // NotEqual are accepted and become IS or IS NOT. AppendValueString then writes NULL,
            // giving for example IS NULL.
            if (matchClause.Value != null)
            {
                stringBuilder.Append(SqlStringFactory.GetMatchOperatorString(matchClause.MatchOperator));
            }
            else if (matchClause.MatchOperator == MatchOperator.Equal)
            {
                stringBuilder.Append("IS");
            }
            else if (matchClause.MatchOperator == MatchOperator.NotEqual)
            {
                stringBuilder.Append("IS NOT");
            }
            else
            {
                throw new InvalidOperationException("MatchOperator for null values should be either MatchOperator.Equal or MatchOperator.NotEqual");
            }

            stringBuilder.Append(SqlStringFactory.Space);
            
            AppendValueString(stringBuilder, matchClause.Value);
        }
        else if (whereClause is MatchCaseInsensitiveClause<TColumns> caseInsensitiveClause)
        {
            // Both sides are lowered, the column through AppendLowerColumnName and the value
            // inside a LOWER( ) call, with the same null handling as a plain match.
            SqlStringFactory.AppendLowerColumnName(stringBuilder, fieldsToColumnNameMap[caseInsensitiveClause.Column], false, true);

            if (caseInsensitiveClause.Value != null)
            {
                stringBuilder.Append(SqlStringFactory.GetMatchOperatorString(caseInsensitiveClause.MatchOperator));
            }
            else if (caseInsensitiveClause.MatchOperator == CaseInsensitiveMatchOperator.Equal)
            {
                stringBuilder.Append("IS");
            }
            else if (caseInsensitiveClause.MatchOperator == CaseInsensitiveMatchOperator.NotEqual)
            {
                stringBuilder.Append("IS NOT");
            }
            else
            {
                throw new InvalidOperationException("MatchOperator for null values should be either MatchOperator.Equal or MatchOperator.NotEqual");
            }

            stringBuilder.Append(SqlStringFactory.Space);
            stringBuilder.Append(SqlStringFactory.Lower);
            stringBuilder.Append(SqlStringFactory.OpeningBracket);

            AppendValueString(stringBuilder, caseInsensitiveClause.Value);

            stringBuilder.Append(SqlStringFactory.ClosingBracket);
        }
        else if (whereClause is MatchParameterClause matchParameterClause)
        {
            // Here the placeholder itself is the left operand, compared against the clause value
            // on the right.
            if (matchParameterClause.SqlParameter == SqlParameter.Next)
            {
                stringBuilder.Append(DataCommand.GetParameterName(++parameterIndex));
            }
            else if (matchParameterClause.SqlParameter == SqlParameter.Current)
            {
                stringBuilder.Append(DataCommand.GetParameterName(GetCurrentParameterIndex()));
            }
            else
            {
                throw new NotSupportedException("SqlParameter other than SqlParameter.Next and SqlParameter.Current is not supported.");
            }
            
            stringBuilder.Append(SqlStringFactory.Space);
            
            if (matchParameterClause.Value != null)
            {
                stringBuilder.Append(SqlStringFactory.GetMatchOperatorString(matchParameterClause.MatchOperator));
            }
            else if (matchParameterClause.MatchOperator == MatchOperator.Equal)
            {
                stringBuilder.Append("IS");
            }
            else if (matchParameterClause.MatchOperator == MatchOperator.NotEqual)
            {
                stringBuilder.Append("IS NOT");
            }
            else
            {
                throw new InvalidOperationException("MatchOperator for null values should be either MatchOperator.Equal or MatchOperator.NotEqual");
            }

            stringBuilder.Append(SqlStringFactory.Space);
            
            AppendValueString(stringBuilder, matchParameterClause.Value);
        }
        else if (whereClause is LogicalOperatorClause logicalOperation)
        {
            // AND/OR markers only add their keyword between spaces; the clauses on either side
            // write their own text.
            stringBuilder.Append(SqlStringFactory.Space);
            stringBuilder.Append(SqlStringFactory.GetLogicalOperatorString(logicalOperation.LogicalOperator));
            stringBuilder.Append(SqlStringFactory.Space);
        }
        else if (whereClause is InClause<TColumns> inClause)
        {
            SqlStringFactory.AppendColumnName(stringBuilder, fieldsToColumnNameMap[inClause.Column], false, true);
            
            
            // Inverse turns IN into NOT IN. Values are separated by commas and each goes through
            // AppendValueString, so strings are quoted and each Next marker draws a fresh
            // placeholder.
            if (inClause.Inverse)
            {
                stringBuilder.Append(SqlStringFactory.Not);
                stringBuilder.Append(SqlStringFactory.Space);
            }
            
            stringBuilder.Append(SqlStringFactory.In);

            stringBuilder.Append(SqlStringFactory.Space);

            stringBuilder.Append(SqlStringFactory.OpeningBracket);

            bool first = true;

            foreach(var value in inClause.Values)
            {
                if (!first)
                {
                    SqlStringFactory.AppendComma(stringBuilder, true);
                }

                first = false;

                AppendValueString(stringBuilder, value);
            }

            stringBuilder.Append(SqlStringFactory.ClosingBracket);
        }
        else if (whereClause is LikeClause<TColumns> likeClause)
        {
            // A parameter marker goes through AppendLikeLower with a placeholder index. Any other
            // value is cast to string, which throws InvalidCastException for a non-string, and
            // then goes through AppendLike with the clause's operator.
            if (likeClause.Value == SqlParameter.Next)
            {
                SqlStringFactory.AppendLikeLower(stringBuilder, fieldsToColumnNameMap[likeClause.Column], ++parameterIndex, false, false);
            }
            else if (likeClause.Value == SqlParameter.Current)
            {
                SqlStringFactory.AppendLikeLower(stringBuilder, fieldsToColumnNameMap[likeClause.Column], GetCurrentParameterIndex(), false, false);
            }
            else
            {
                SqlStringFactory.AppendLike(stringBuilder, fieldsToColumnNameMap[likeClause.Column], likeClause.Operator, (string)likeClause.Value, false, false);
            }
        }
        else if (whereClause is BitwiseClause<TColumns> bitwiseClause)
        {
            // Renders column, bitwise operator, operand, match operator and value in that order.
            // The operand and the value each accept Next or Current; otherwise they are appended
            // through StringBuilder.Append(object) as their ToString text.
            SqlStringFactory.AppendColumnName(stringBuilder, fieldsToColumnNameMap[bitwiseClause.Column], false, true);

            stringBuilder.Append(SqlStringFactory.GetBitwiseOperatorString(bitwiseClause.Operator));
            stringBuilder.Append(SqlStringFactory.Space);

            if (bitwiseClause.BitwiseValue == SqlParameter.Next)
            {
                stringBuilder.Append(DataCommand.GetParameterName(++parameterIndex));
            }
            else if (bitwiseClause.BitwiseValue == SqlParameter.Current)
            {
                stringBuilder.Append(DataCommand.GetParameterName(GetCurrentParameterIndex()));
            }
            else
            {
                stringBuilder.Append(bitwiseClause.BitwiseValue);
            }

            stringBuilder.Append(SqlStringFactory.Space);
            stringBuilder.Append(SqlStringFactory.GetMatchOperatorString(bitwiseClause.MatchOperator));
            stringBuilder.Append(SqlStringFactory.Space);

            if (bitwiseClause.Value == SqlParameter.Next)
            {
                stringBuilder.Append(DataCommand.GetParameterName(++parameterIndex));
            }
            else if(bitwiseClause.Value == SqlParameter.Current)
            {
                stringBuilder.Append(DataCommand.GetParameterName(GetCurrentParameterIndex()));
            }
            else
            {
                stringBuilder.Append(bitwiseClause.Value);
            }

        } else if(whereClause is WhereClauseCollection whereClauseCollection)
        {
            // A nested group is wrapped in brackets and built recursively, which keeps its own
            // AND/OR mix apart from the operator that joins it to the outer clauses.
            stringBuilder.Append(SqlStringFactory.OpeningBracket);

            foreach (var item in whereClauseCollection)
            {
                BuildWhere(stringBuilder, item);
            }
            stringBuilder.Append(SqlStringFactory.ClosingBracket);
        }
    }

    private void BuildOrderByStatement(Query<TColumns> query, StringBuilder stringBuilder)
    {
        // ORDER BY
        if (query.SortDatas.Length > 0)
        {
            // Nothing is written for an empty SortDatas. The first sort column is appended with
            // different flags from the rest, which each follow a comma.
            stringBuilder.Append(SqlStringFactory.Space);

            stringBuilder.Append("ORDER BY");

            SqlStringFactory.AppendColumnName(stringBuilder, fieldsToColumnNameMap[query.SortDatas[0].Column], true, true);
            stringBuilder.Append(SqlStringFactory.GetSortDirectionString(query.SortDatas[0].SortDirection));

            for (int i = 1; i < query.SortDatas.Length; i++)
            {
                SqlStringFactory.AppendComma(stringBuilder, true);

                SqlStringFactory.AppendColumnName(stringBuilder, fieldsToColumnNameMap[query.SortDatas[i].Column], false, true);
                stringBuilder.Append(SqlStringFactory.GetSortDirectionString(query.SortDatas[i].SortDirection));
            }
        }
    }

    private void BuildLimitStatement(Query<TColumns> query, StringBuilder stringBuilder)
    {
        // LIMIT
        if (query.Limit != null)
        {
            // Limit is written as its text after LIMIT, and a null Limit leaves the clause out.
            stringBuilder.Append(SqlStringFactory.Space);

            stringBuilder.Append(SqlStringFactory.Limit);

            stringBuilder.Append(SqlStringFactory.Space);

            stringBuilder.Append(query.Limit);
        }
    }

    /// <summary>
    /// Writes one value inline. Next and Current become placeholders, strings are escaped and
    /// single-quoted, bools become 1 or 0, enums become their Int32 value, and null becomes NULL.
    /// Anything else uses the invariant culture, so 2.5 is written as 2.5 whatever the current
    /// locale.
    /// </summary>
    private void AppendValueString(StringBuilder stringBuilder, Object? value)
    {
        if (value == SqlParameter.Next)
        {
            stringBuilder.Append(DataCommand.GetParameterName(++parameterIndex));
        }
        else if (value == SqlParameter.Current)
        {
            stringBuilder.Append(DataCommand.GetParameterName(GetCurrentParameterIndex()));
        }
        else if (value is string stringValue)
        {
            stringBuilder.Append(SqlStringFactory.SingleQuote);
            stringBuilder.Append(SqlStringFactory.EscapeSqlString(stringValue));
            stringBuilder.Append(SqlStringFactory.SingleQuote);
        }
        else if (value is bool boolValue)
        {
            stringBuilder.Append(boolValue ? "1" : "0");
        }
        else if (value is Enum enumValue)
        {
            stringBuilder.Append(Convert.ToInt32(enumValue));
        }
        else
        {
            stringBuilder.Append(value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : "NULL");
        }
    }
}
