/*
 * Describes one ruler arrow as a Start-to-End span and a brush. The debugger view shows both ends
 * to two decimals.
 */
using System.Diagnostics;
using System.Windows.Media;

namespace WordApp
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class RulerArrowInfo
    {
        public RulerArrowInfo(double start, double end, Brush brushColor)
        {
            BrushColor = brushColor;
            Start = start;
            End = end;
        }

        public Brush BrushColor { get; set; }
        public double Start { get; set; }
        public double End { get; set; }

        private string DebuggerDisplay => $"Start: {Start:F2} End: {End:F2} Brush: {BrushColor}";
    }
}
