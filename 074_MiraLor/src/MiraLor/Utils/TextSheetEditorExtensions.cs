using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DocumentLibrary;

namespace MiraLor.Utils;

/// <summary>
/// The text editor's geometry in WPF's types, from the engine's cursor points and text-range rectangles (in the
/// sheet's coordinates): the caret, the selection's handles and outline, and the boxes of the text being composed.
/// </summary>
public static class TextSheetEditorExtensions
{
    /// <summary>The caret's line, from its top to its bottom, at the cursor's end.</summary>
    public static (Point start, Point end) GetCursorRect(this TextSheetEditor editor)
    {
        return CursorPoints(editor, editor.getCursorEnd());
    }

    /// <summary>
    /// Where the selection's two handles stand: at the bottom of the caret line at the selection's start and end, or
    /// at its middle where asked (middle1 for the start, middle2 for the end).
    /// </summary>
    public static (Point start, Point end) GetSelectionTapPositions(this TextSheetEditor editor, bool middle1, bool middle2)
    {
        return (HandlePoint(CursorPoints(editor, editor.getCursorStart()), middle1), HandlePoint(CursorPoints(editor, editor.getCursorEnd()), middle2));
    }

    /// <summary>The outline of the selected text: the boxes of its lines.</summary>
    public static Geometry GetTextSelectionPath(this TextSheetEditor editor)
    {
        var geometry = new GeometryGroup();
        foreach (Rect rect in Rects(editor, editor.getCursorStart(), editor.getCursorEnd()))
        {
            geometry.Children.Add(new RectangleGeometry(rect));
        }

        return geometry;
    }

    /// <summary>The boxes of the text between the two positions, each as its four corners.</summary>
    public static IEnumerable<IEnumerable<Point>> GetTextCompositionRects(this TextSheetEditor editor, int start, int end)
    {
        return Rects(editor, new TextCursorPosition(start), new TextCursorPosition(end))
            .Select(rect => (IEnumerable<Point>)new[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft })
            .ToList();
    }

    private static (Point top, Point bottom) CursorPoints(TextSheetEditor editor, TextCursorPosition position)
    {
        var top = new PointF();
        var bottom = new PointF();
        editor.getCursorPointsForPosition(position, true, top, bottom);
        return (new Point(top.x, top.y), new Point(bottom.x, bottom.y));
    }

    private static Point HandlePoint((Point top, Point bottom) line, bool middle)
    {
        return middle ? new Point((line.top.X + line.bottom.X) / 2, (line.top.Y + line.bottom.Y) / 2) : line.bottom;
    }

    private static List<Rect> Rects(TextSheetEditor editor, TextCursorPosition start, TextCursorPosition end)
    {
        var rects = new RectFVector();
        editor.getRectsForTextRange(start, end, true, rects);
        return rects.Select(rect => new Rect(new Point(rect.left, rect.top), new Point(rect.right, rect.bottom))).ToList();
    }
}
