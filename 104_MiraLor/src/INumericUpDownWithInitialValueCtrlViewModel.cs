/*
 * Describes a numeric up-down view model with a value, an initial value, min and max bounds, and
 * an auto flag.
 */
namespace MiraLor
{
    public interface INumericUpDownWithInitialValueCtrlViewModel
    {
        double Value { get; set; }

        double Initial { get; set; }

        double Min { get; set; }

        double Max { get; set; }

        bool IsAuto { get; set; }
    }
}
