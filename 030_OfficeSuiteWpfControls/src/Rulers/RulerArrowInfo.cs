/*
 * Holds the brush and the start and end values of one ruler arrow. The debugger display shows both
 * values to two decimals, followed by the brush.
 */
using System.Diagnostics;

namespace OfficeSuite.Wpf.Controls.Rulers;

[DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
public class RulerArrowInfo
{
	public RulerArrowInfo(double start, double end, System.Windows.Media.Brush brushColor)
	{
		BrushColor = brushColor;
		Start = start;
		End = end;
	}

	public System.Windows.Media.Brush BrushColor { get; set; }

	public double Start { get; set; }

	public double End { get; set; }

	private string DebuggerDisplay => $"Start: {Start:F2} End: {End:F2} Brush: {BrushColor}";
}
