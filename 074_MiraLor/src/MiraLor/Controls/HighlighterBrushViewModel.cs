/*
 * Highlighter tool built on the shared brush logic, whose default is amber at alpha 127, which
 * Opacity shows as 50, with width 12 and unsaved.
 */
using System.Windows.Media;
using DocumentLibrary;
using Color = System.Windows.Media.Color;

namespace MiraLor.Controls;

internal class HighlighterBrushViewModel : InkBrushViewModel
{
    public HighlighterBrushViewModel(IInkEdit implementer)
        : base(implementer, InkBrushType.Highlighter)
    {
    }

    protected override PresetBrush DefaultBrush => new(InkBrushType.Highlighter, Color.FromArgb(127, 255, 193, 7), 12, false);
}
