/*
 * Axis label placement: an integer offset plus two skip intervals held as strings.
 */
namespace MiraLor.Controls;

public interface ILabelProperties
{
    int LabelOffset { get; set; }

    string LabelSkip { get; set; }

    string TickMarkSkip { get; set; }
}
