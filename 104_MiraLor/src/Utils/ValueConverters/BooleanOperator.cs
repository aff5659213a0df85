/*
 * Selects how boolean values combine: And (0) or Or (1).
 */
namespace MiraLor.Utils.ValueConverters
{
    public enum BooleanOperator
    {
        And,
        Or
    }
}
