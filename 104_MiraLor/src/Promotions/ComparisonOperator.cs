/*
 * Relational comparison operators, plus a None member that is the default zero value.
 */
namespace MiraLor.Promotions
{
    public enum ComparisonOperator
    {
        None,
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual
    }
}
