/*
 * Logarithmic axis toggle, with the base kept as text rather than a number.
 */
namespace MiraLor.Controls;

public interface ILogarithmicScaleProperties
{
    bool IsLogAxis { get; set; }

    string LogBase { get; set; }
}
