using System.Windows;

namespace PowerPoint
{
    /// <summary>The presenter's window beside the slide show: the slide's number, the next slide and the slide's notes.</summary>
    public partial class PresenterView : Window
    {
        public PresenterView()
        {
            InitializeComponent();
        }

        public void ShowSlide(PowerPointViewModel viewModel, int current, int? next)
        {
            SlideNumber.Text = $"Slide {current + 1} of {viewModel.SlideCount}";
            NextSlide.Source = next.HasValue ? viewModel.DrawThumbnail(next.Value, 427) : null;
            Notes.Text = viewModel.NotesText;
        }
    }
}
