/*
 * Defines the clause types a where-clause collection holds. Each is a WhereClause subclass that
 * stores a column or SqlParameter, an operator and its operands. They cover a bitwise test
 * followed by a comparison, IN lists with an Inverse flag, LIKE, logical-operator separators,
 * plain and case-insensitive matches, and parameter-versus-value matches. Operands are typed
 * object, so they can hold literal values or SqlParameter markers.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;

public class BitwiseClause<TColumns> : WhereClause where TColumns : System.Enum
{
    /// <summary>
    /// The bitwise operator is stored in Operator and the comparison in MatchOperator; the column
    /// is applied to bitwiseValue first and then compared with value.
    /// </summary>
    public BitwiseClause(TColumns columns, BitwiseOperator bitwiseOperator, object bitwiseValue,
        MatchOperator matchOperator, object value)
    {
        Column = columns;
        Operator = bitwiseOperator;
        MatchOperator = matchOperator;
        Value = value;
        BitwiseValue = bitwiseValue;
    }

    public object BitwiseValue { get; }

    public object Value { get; }

    public TColumns Column { get; }

    public BitwiseOperator Operator { get; }

    public MatchOperator MatchOperator { get; }
}


/// <summary>
/// This base lets code read Column, Inverse and the values as objects without knowing the value
/// type.
/// </summary>
public abstract class InClause<TColumns> : WhereClause
{
    public TColumns Column { get; init; }

    public bool Inverse { get; init; }

    public abstract IEnumerable<object> Values { get; }
}

public class InClause<TColumns, TValue> : InClause<TColumns> where TColumns : System.Enum
{
    public InClause(TColumns column, IReadOnlyList<TValue> values, bool inverse)
    {
        Column = column;
        TypeValues = values;
        Inverse = inverse;
    }

    public IReadOnlyList<TValue> TypeValues { get; }

    public override IEnumerable<object> Values {
        get {
            // Each enumeration boxes the typed values one at a time. For example, an int list {1,
            // 2} yields boxed 1 and 2.
            for (var i = 0; i < TypeValues.Count; i++) yield return (object)TypeValues[i];
        }
    }
}


public class LikeClause<TColumns>(TColumns columns, LikeOperator operation, object value) : WhereClause
    where TColumns : System.Enum
{
    public object Value { get; } = value;

    public TColumns Column { get; } = columns;

    public LikeOperator Operator { get; } = operation;
}

/// <summary>
/// Internal, so it can be created only within this assembly.
/// </summary>
internal class LogicalOperatorClause(OfficeSuite.Organizer.Common.Enums.LogicalOperator logicalOperator) : WhereClause
{
    public OfficeSuite.Organizer.Common.Enums.LogicalOperator LogicalOperator { get; } = logicalOperator;
}

public class MatchCaseInsensitiveClause<TColumns>(
    TColumns columns,
    CaseInsensitiveMatchOperator matchOperator,
    object value) : WhereClause where TColumns : System.Enum
{
    /// <summary>
    /// Value and MatchOperator can be changed after construction, while Column stays fixed; the
    /// same holds for MatchClause and MatchParameterClause.
    /// </summary>
    public object Value { get; set; } = value;

    public TColumns Column { get; } = columns;

    public CaseInsensitiveMatchOperator MatchOperator { get; set; } = matchOperator;
}

public class MatchClause<TColumns>(TColumns columns, MatchOperator matchOperator, object value) : WhereClause
    where TColumns : System.Enum
{
    public object Value { get; set; } = value;

    public TColumns Column { get; } = columns;

    public MatchOperator MatchOperator { get; set; } = matchOperator;
}

public class MatchParameterClause(SqlParameter sqlParameter, MatchOperator matchOperator, object value) : WhereClause
{
    public object Value { get; set; } = value;

    public SqlParameter SqlParameter { get; } = sqlParameter;

    public MatchOperator MatchOperator { get; set; } = matchOperator;
}
