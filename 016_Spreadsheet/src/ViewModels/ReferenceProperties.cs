using System.Windows;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// A reference outlined on the sheet: its number among the outlined references, its colour, its box on the sheet's
    /// view, and where it stands in the formula's text (TextPos, TextLen).
    /// </summary>
    public class ReferenceProperties
    {
        public ReferenceProperties(int index, Color color, Rect rect, int textPos, int textLen, bool isEdited)
        {
            Index = index;
            Color = color;
            Rect = rect;
            TextPos = textPos;
            TextLen = textLen;
            IsEdited = isEdited;
        }

        public int Index { get; }

        public Color Color { get; }

        public Rect Rect { get; }

        public int TextPos { get; }

        public int TextLen { get; }

        public bool IsEdited { get; }
    }
}
