/*
 * Maps each cursor role in the controls to a stock WPF cursor in a public static field, so callers
 * pick a cursor by role; Link and Rotation both use the hand cursor. The fields are not readonly,
 * so other code can replace a mapping.
 */
using System.Windows.Input;

namespace PDF.Controls
{
    public class Cursors
    {
        public static Cursor Link = System.Windows.Input.Cursors.Hand;
        public static Cursor Text = System.Windows.Input.Cursors.IBeam;
        public static Cursor Annotation = System.Windows.Input.Cursors.Arrow;
        public static Cursor FreeDraw = System.Windows.Input.Cursors.Pen;
        public static Cursor SizeAll = System.Windows.Input.Cursors.SizeAll;
        public static Cursor SizeNS = System.Windows.Input.Cursors.SizeNS;
        public static Cursor SizeWE = System.Windows.Input.Cursors.SizeWE;
        public static Cursor SizeNWSE = System.Windows.Input.Cursors.SizeNWSE;
        public static Cursor SizeNESW = System.Windows.Input.Cursors.SizeNESW;
        public static Cursor Rotation = System.Windows.Input.Cursors.Hand;
    }
}
