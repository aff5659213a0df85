using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerPoint
{
    /// <summary>
    /// The current slide (SlideInstance) in the middle of the slide area, with its context menu, and over it the shape
    /// editor of its selection (ShapeEditorInstance: its handles), in a scroll viewer; under them the zoom. At a zoom of 1
    /// the slide fits the scroll viewer (less its margin); a larger zoom scrolls it.
    /// </summary>
    public partial class SlideRulerWrapper : UserControl
    {
        public SlideRulerWrapper()
        {
            InitializeComponent();
            // The slide has the keyboard while shapes are selected (the shape editor's text cursor while text is edited).
            foreach (CommandBinding binding in ShapeEditorInstance.ClipboardBindings)
                SlideInstance.CommandBindings.Add(binding);
        }

        private void SlideScroller_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Thickness margin = SlideFrame.Margin;
            SlideInstance.Area = new Size(Math.Max(0, e.NewSize.Width - margin.Left - margin.Right), Math.Max(0, e.NewSize.Height - margin.Top - margin.Bottom));
        }
    }
}
