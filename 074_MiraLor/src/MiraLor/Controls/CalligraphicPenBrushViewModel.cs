/*
 * Calligraphic pen tool whose presets are stored under the CalligraphicPen type, falling back to
 * an opaque black, width 12, unsaved default brush.
 */
using System.Windows.Media;
using DocumentLibrary;

namespace MiraLor.Controls;

internal class CalligraphicPenBrushViewModel : InkBrushViewModel
{
    public CalligraphicPenBrushViewModel(IInkEdit implementer)
        : base(implementer, InkBrushType.CalligraphicPen)
    {
    }

    protected override PresetBrush DefaultBrush => new(InkBrushType.CalligraphicPen, Colors.Black, 12, false);
}
