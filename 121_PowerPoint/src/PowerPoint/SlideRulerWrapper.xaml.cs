using System.Windows.Controls;

namespace PowerPoint
{
    /// <summary>
    /// The current slide (SlideInstance) in the middle of the slide area, with its context menu, and over it the shape
    /// editor of its selection (ShapeEditorInstance: its handles).
    /// </summary>
    public partial class SlideRulerWrapper : UserControl
    {
        public SlideRulerWrapper()
        {
            InitializeComponent();
        }
    }
}
