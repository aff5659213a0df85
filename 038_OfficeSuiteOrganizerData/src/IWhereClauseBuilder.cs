/*
 * Builds a where clause fluently. Each condition method adds a test on a column and returns the
 * builder, so calls can be chained. And and Or join conditions, either bare or through an action
 * that adds conditions to the builder, and Build returns the finished WhereClauseCollection.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Data;

public interface IWhereClauseBuilder<TColumns> where TColumns : Enum
{
	IWhereClauseBuilder<TColumns> And();

	IWhereClauseBuilder<TColumns> And(Action<IWhereClauseBuilder<TColumns>> action);

	IWhereClauseBuilder<TColumns> Or();

	IWhereClauseBuilder<TColumns> Or(Action<IWhereClauseBuilder<TColumns>> action);

	IWhereClauseBuilder<TColumns> WhereIn<TValue>(TColumns column, IReadOnlyList<TValue> values);

	IWhereClauseBuilder<TColumns> WhereNotIn<TValue>(TColumns column, IReadOnlyList<TValue> values);

	IWhereClauseBuilder<TColumns> Where(TColumns column, MatchOperator matchOperator, object value);

	IWhereClauseBuilder<TColumns> Where(TColumns column, CaseInsensitiveMatchOperator matchOperator, object value);

	IWhereClauseBuilder<TColumns> WhereLike(TColumns column, LikeOperator likeOperator, object value);

	/// <summary>
	/// bitwiseOperator combines the column with bitwiseValue, and matchOperator then compares that
	/// result with value.
	/// </summary>
	IWhereClauseBuilder<TColumns> WhereBitwise(TColumns column, BitwiseOperator bitwiseOperator, object bitwiseValue, MatchOperator matchOperator, object value);

	IWhereClauseBuilder<TColumns> WhereParameter(SqlParameter sqlParameter, MatchOperator matchOperator, object value);

	WhereClauseCollection Build();
}
