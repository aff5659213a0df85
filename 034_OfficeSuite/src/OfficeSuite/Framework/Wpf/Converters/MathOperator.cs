/*
 * The four arithmetic operations a converter can be told to apply.
 */
namespace OfficeSuite.Framework.Wpf.Converters;

public enum MathOperator
{
    Add,
    Subtract,
    Multiply,
    Divide
}
