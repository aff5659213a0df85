/*
 * Defines an immutable Query (selected columns, where clauses, sort order, optional row limit,
 * number of placeholder parameters and a select-count flag) and the fluent QueryBuilder that
 * assembles one. Each builder method returns the builder itself, so calls can be chained. Where
 * calls are passed on to a WhereClauseBuilder, and the builder adds to its count whenever
 * SqlParameter.Next is given as an operand. SqlParameter has only two instances, Next and Current,
 * which serve as reference-compared markers. Build gathers the clauses, copies the sort list and
 * creates the Query.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Data;

public class Query<TColumn>(
    IReadOnlyList<TColumn> columns,
    WhereClauseCollection whereClauses,
    SortQueryData<TColumn>[] sortDatas,
    int? limit,
    int parametersCount,
    bool isSelectCount)
    where TColumn : Enum
{
    /// <summary>
    /// This is null when Build runs without any Select or SelectCount call.
    /// </summary>
    public IReadOnlyList<TColumn> Columns { get; } = columns;

    public WhereClauseCollection WhereClauses { get; } = whereClauses;

    public SortQueryData<TColumn>[] SortDatas { get; } = sortDatas;

    /// <summary>
    /// This is null when the builder's Limit was never called.
    /// </summary>
    public int? Limit { get; } = limit;

    /// <summary>
    /// The number of SqlParameter.Next markers counted by the builder, plus one for each
    /// case-insensitive parameter match and each WhereLike with a parameter.
    /// </summary>
    public int ParametersCount { get; } = parametersCount;

    public bool IsSelectCount { get; } = isSelectCount;
}

public class SortQueryData<TColumns>(TColumns column, SortDirection sortDirection)
{
    public SortDirection SortDirection { get; } = sortDirection;

    public TColumns Column { get; } = column;
}

public class SqlParameter
{
    /// <summary>
    /// With a private constructor, Next and Current are the only instances, so == on them is a
    /// reference check against these markers.
    /// </summary>
    private SqlParameter()
    {
    }

    /// <summary>
    /// Represents a value that will be set on execution
    /// </summary>
    public static SqlParameter Next = new SqlParameter();

    /// <summary>
    /// Represents a value that was already set
    /// </summary>
    public static SqlParameter Current = new SqlParameter();
}

public class QueryBuilder<TColumn> where TColumn : Enum
{
    /// <summary>
    /// Kept in the order OrderBy is called.
    /// </summary>
    private List<SortQueryData<TColumn>> sortDatas = [];

    private IReadOnlyList<TColumn> columns;

    private IWhereClauseBuilder<TColumn> whereClauseBuilder;

    private int? limit;

    private int parametersCount;

    private bool isSelectCountQuery;

    public QueryBuilder()
    {
        whereClauseBuilder = new WhereClauseBuilder<TColumn>(new WhereClauseCollection());
    }

    /// <summary>
    /// Only one of the Select and SelectCount calls may run per builder; a second one throws. The
    /// params array is stored without copying.
    /// </summary>
    public QueryBuilder<TColumn> Select(params TColumn[] columns)
    {
        if (this.columns != null)
        {
            throw new InvalidOperationException("There's already a select statement!");
        }

        this.columns = columns;
        return this;
    }

    /// <summary>
    /// Stores a one-column list and sets the count flag read by Query.IsSelectCount.
    /// </summary>
    public QueryBuilder<TColumn> SelectCount(TColumn column)
    {
        if (columns != null)
        {
            throw new InvalidOperationException("There's already a select statement!");
        }

        columns = [column];
        isSelectCountQuery = true;
        return this;
    }

    public QueryBuilder<TColumn> Select(IReadOnlyList<TColumn> columns)
    {
        if (this.columns != null)
        {
            throw new InvalidOperationException("There's already a select statement!");
        }

        this.columns = columns;
        return this;
    }

    /// <summary>
    /// The sort list is copied into an array, so OrderBy calls after Build do not change a Query
    /// already built. Columns is shared, not copied.
    /// </summary>
    public Query<TColumn> Build()
    {
        WhereClauseCollection whereClauses = whereClauseBuilder.Build();

        return new Query<TColumn>(columns, whereClauses, sortDatas.ToArray(),
            limit, parametersCount, isSelectCountQuery);
    }

    public QueryBuilder<TColumn> WhereIn<TValue>(TColumn column, IReadOnlyList<TValue> values)
    {
        whereClauseBuilder.WhereIn(column, values);
        return this;
    }


    public QueryBuilder<TColumn> WhereNotIn<TValue>(TColumn column, IReadOnlyList<TValue> values)
    {
        whereClauseBuilder.WhereNotIn(column, values);
        return this;
    }


    /// <summary>
    /// Only the Next marker is counted. For example, Where(a, op, Next) followed by Where(b, op,
    /// Current) leaves the count at 1.
    /// </summary>
    public QueryBuilder<TColumn> Where(TColumn column, MatchOperator matchOperator, object value)
    {
        if (value == SqlParameter.Next)
        {
            parametersCount++;
        }

        whereClauseBuilder.Where(column, matchOperator, value);
        return this;
    }

    /// <summary>
    /// Each call adds one to the parameter count.
    /// </summary>
    public QueryBuilder<TColumn> Where(TColumn column, CaseInsensitiveMatchOperator matchOperator, SqlParameter value)
    {
        parametersCount++;
        whereClauseBuilder.Where(column, matchOperator, value);
        return this;
    }

    /// <summary>
    /// A string literal needs no parameter, so nothing is counted.
    /// </summary>
    public QueryBuilder<TColumn> Where(TColumn column, CaseInsensitiveMatchOperator matchOperator, string value)
    {
        whereClauseBuilder.Where(column, matchOperator, value);
        return this;
    }

    public QueryBuilder<TColumn> WhereLike(TColumn column, LikeOperator likeOperator, string value)
    {
        whereClauseBuilder.WhereLike(column, likeOperator, value);
        return this;
    }

    /// <summary>
    /// The operator is always LikeOperator.Contains, and one parameter is counted.
    /// </summary>
    public QueryBuilder<TColumn> WhereLike(TColumn column, SqlParameter value)
    {
        parametersCount++;
        whereClauseBuilder.WhereLike(column, LikeOperator.Contains, value);
        return this;
    }

    /// <summary>
    /// Each operand is checked on its own, so when both are Next the count rises by 2.
    /// </summary>
    public QueryBuilder<TColumn> WhereBitwise(TColumn column, BitwiseOperator bitwiseOperator, object bitwiseValue,
        MatchOperator matchOperator, object value)
    {
        if (bitwiseValue == SqlParameter.Next)
        {
            parametersCount++;
        }

        if (value == SqlParameter.Next)
        {
            parametersCount++;
        }

        whereClauseBuilder.WhereBitwise(column, bitwiseOperator, bitwiseValue, matchOperator, value);
        return this;
    }

    /// <summary>
    /// Both the left-hand marker and the compared value may be Next, each adding one.
    /// </summary>
    public QueryBuilder<TColumn> WhereParameter(SqlParameter sqlParameter, MatchOperator matchOperator, object value)
    {
        if (sqlParameter == SqlParameter.Next)
        {
            parametersCount++;
        }

        if (value == SqlParameter.Next)
        {
            parametersCount++;
        }

        whereClauseBuilder.WhereParameter(sqlParameter, matchOperator, value);
        return this;
    }

    public QueryBuilder<TColumn> And()
    {
        whereClauseBuilder.And();
        return this;
    }

    /// <summary>
    /// The callback gets the inner where-clause builder; any Next it uses is not counted in
    /// parametersCount.
    /// </summary>
    public QueryBuilder<TColumn> And(Action<IWhereClauseBuilder<TColumn>> action)
    {
        whereClauseBuilder.And(action);
        return this;
    }

    public QueryBuilder<TColumn> Or()
    {
        whereClauseBuilder.Or();
        return this;
    }

    public QueryBuilder<TColumn> Or(Action<IWhereClauseBuilder<TColumn>> action)
    {
        whereClauseBuilder.Or(action);
        return this;
    }

    public QueryBuilder<TColumn> OrderBy(TColumn column, OfficeSuite.Framework.SortDirection sortDirection)
    {
        sortDatas.Add(new SortQueryData<TColumn>(column, sortDirection));
        return this;
    }

    /// <summary>
    /// The last call wins; the value is stored without a range check.
    /// </summary>
    public QueryBuilder<TColumn> Limit(int limit)
    {
        this.limit = limit;
        return this;
    }
}
