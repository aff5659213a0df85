/*
 * Offers a fluent API that appends clauses and AND/OR markers to a WhereClauseCollection and
 * returns itself so calls chain. The collection enforces alternation, so two conditions without
 * And() or Or() between them throw. The grouped And and Or overloads add the operator plus an
 * empty child collection and hand the callback a builder over that child, which QueryStringBuilder
 * later renders in brackets.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Data;

public class WhereClauseBuilder<TColumns> : IWhereClauseBuilder<TColumns> where TColumns : Enum
{
    private readonly WhereClauseCollection whereClauses;

    public WhereClauseBuilder(WhereClauseCollection whereClauses)
    {
        this.whereClauses = whereClauses;
    }

    public IWhereClauseBuilder<TColumns> And()
    {
        whereClauses.Add(LogicalOperator.And);
        return this;
    }

    /// <summary>
    /// The list is passed with an Inverse flag of false, while WhereNotIn passes true to produce
    /// NOT IN.
    /// </summary>
    public IWhereClauseBuilder<TColumns> WhereIn<TValue>(TColumns column, IReadOnlyList<TValue> values)
    {
        whereClauses.Add(new InClause<TColumns, TValue>(column, values, false));
        return this;
    }

    public IWhereClauseBuilder<TColumns> WhereNotIn<TValue>(TColumns column, IReadOnlyList<TValue> values)
    {
        whereClauses.Add(new InClause<TColumns, TValue>(column, values, true));
        return this;
    }

    public IWhereClauseBuilder<TColumns> Where(TColumns column, MatchOperator matchOperator, object value)
    {
        whereClauses.Add(new MatchClause<TColumns>(column, matchOperator, value));
        return this;
    }

    public IWhereClauseBuilder<TColumns> Where(TColumns column, CaseInsensitiveMatchOperator matchOperator, object value)
    {
        whereClauses.Add(new MatchCaseInsensitiveClause<TColumns>(column, matchOperator, value));
        return this;
    }

    public IWhereClauseBuilder<TColumns> WhereLike(TColumns column, LikeOperator likeOperator, object value)
    {
        whereClauses.Add(new LikeClause<TColumns>(column, likeOperator, value));
        return this;
    }

    public IWhereClauseBuilder<TColumns> WhereBitwise(TColumns column, BitwiseOperator bitwiseOperator, object bitwiseValue, MatchOperator matchOperator, object value)
    {
        whereClauses.Add(new BitwiseClause<TColumns>(column, bitwiseOperator, bitwiseValue, matchOperator, value));
        return this;
    }

    public IWhereClauseBuilder<TColumns> WhereParameter(SqlParameter sqlParameter, MatchOperator matchOperator, object value)
    {
        whereClauses.Add(new MatchParameterClause(sqlParameter, matchOperator, value));
        return this;
    }

    /// <summary>
    /// For example, Where(A, ...).And(b =&gt; b.Where(B, ...).Or().Where(C, ...)) produces A AND (B
    /// OR C), keeping the OR inside the group.
    /// </summary>
    public IWhereClauseBuilder<TColumns> And(Action<IWhereClauseBuilder<TColumns>> action)
    {
        var newWhereClause =  CreateNestedWhereClause(LogicalOperator.And);
        action.Invoke(newWhereClause);
        return this;
    }

    public IWhereClauseBuilder<TColumns> Or()
    {
        whereClauses.Add(LogicalOperator.Or);
        return this;
    }

    public IWhereClauseBuilder<TColumns> Or(Action<IWhereClauseBuilder<TColumns>> action)
    {
        var newWhereClause = CreateNestedWhereClause(LogicalOperator.Or);
        action.Invoke(newWhereClause);
        return this;
    }

    /// <summary>
    /// The operator must be added before the child collection, because the collection rejects a
    /// clause that does not follow an operator.
    /// </summary>
    private IWhereClauseBuilder<TColumns> CreateNestedWhereClause(LogicalOperator logicalOperation)
    {
        whereClauses.Add(logicalOperation);
        var collection = new WhereClauseCollection();
        whereClauses.Add(collection);
        return new WhereClauseBuilder<TColumns>(collection);
    }

    /// <summary>
    /// Returns the same collection the builder writes to, not a copy, so later calls on the builder
    /// still change it.
    /// </summary>
    public WhereClauseCollection Build()
    {
        return whereClauses;
    }
}
