using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// A window's saved place, as SaveRestoreWindowPositionBehavior keeps it (JSON) in the dialog settings: its state,
    /// its bounds in the normal state and its size when it was saved.
    /// </summary>
    public class MSWindowPlacement
    {
        public WindowState WindowState { get; set; }

        public MSRect RestoreBounds { get; set; }

        public MSSize Size { get; set; }
    }

    public class MSRect
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class MSSize
    {
        public double Width { get; set; }

        public double Height { get; set; }
    }
}
