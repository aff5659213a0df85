/*
 * Whether a value is a formula, a literal or not set, numbered 0–2.
 */
namespace DocumentLibrary
{
    public enum FormulaStatus
    {
        FORMULA = 0,
        LITERAL,
        NOT_SET
    }
}
