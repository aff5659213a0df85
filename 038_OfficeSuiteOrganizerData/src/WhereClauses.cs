/*
 * Defines the clause tree that a query's WHERE part is built from; a collection is itself a
 * clause, so groups can nest.
 */
namespace OfficeSuite.Organizer.Data;

using OfficeSuite.Organizer.Common.Enums;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class WhereClause
{
    protected WhereClause() { }
}

public class WhereClauseCollection : WhereClause, IEnumerable<WhereClause>
{
    /// <summary>
    /// Last entry added, used only to check alternation.
    /// </summary>
    private WhereClause last;
    private List<WhereClause> list = new List<WhereClause>();

    public WhereClauseCollection() {}

    /// <summary>
    /// A clause is accepted only as the first entry or straight after an operator, and an operator
    /// never directly after another operator; for example, adding two clauses in a row throws
    /// "Missing Logical operation".
    /// </summary>
    public void Add(WhereClause whereClause)
    {
        if(last != null && ! (last is LogicalOperatorClause))
        {
            throw new InvalidOperationException("Missing Logical operation");
        }
        list.Add(whereClause);
        last = whereClause;
    }

    public void Add(LogicalOperator logicalOperator)
    {
        if(last != null && last is LogicalOperatorClause)
        {
            throw new InvalidOperationException("Invalid Logical operation");
        }
        var logical = new LogicalOperatorClause(logicalOperator);
        list.Add(logical);
        last = logical;
    }

    public IEnumerator<WhereClause> GetEnumerator()
    {
        return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
