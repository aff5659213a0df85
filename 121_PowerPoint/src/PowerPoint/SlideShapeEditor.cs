using System;
using System.Windows;
using System.Windows.Media;
using TextEditing;

namespace PowerPoint
{
    /// <summary>
    /// 074's shape editor laid over the current slide (SlideRulerWrapper puts it on Slide, at Slide's size), as 016's
    /// ExcelShapeEditor is over the sheet: it shows the selection's frame, resizers, rotator and adjustment handles (and
    /// the picture's crop while the selection is cropped), and a drag on them resizes, rotates, adjusts or crops the
    /// selection through the presentation's shape editor view model (PowerPointViewModel.TextEditor) on the engine's
    /// shapes editor, in one engine change. It has no background: elsewhere the slide takes the mouse (selecting, moving,
    /// typing). Whenever the slide changes, its selections follow the engine's.
    /// </summary>
    public class SlideShapeEditor : ShapeEditor
    {
        public SlideShapeEditor()
        {
            DataContextChanged += OnDataContextChanged;
            SizeChanged += (s, e) => Draw();
        }

        private PowerPointViewModel ViewModel => DataContext as PowerPointViewModel;

        private Size SlideSize => ViewModel?.Loaded == true ? ViewModel.SlideSize : Size.Empty;

        /// <summary>The slide fills the editor, as Slide draws it: a point's model coordinates are its share of the slide's size.</summary>
        public override GeneralTransform UIToModel
        {
            get
            {
                Size slideSize = SlideSize;
                return slideSize.IsEmpty || ActualWidth <= 0 || ActualHeight <= 0
                    ? Transform.Identity
                    : new ScaleTransform(slideSize.Width / ActualWidth, slideSize.Height / ActualHeight);
            }
        }

        /// <summary>The editor's pixels a model unit takes (a group's frame keeps its margin on the screen).</summary>
        public override double Zoom => SlideSize.IsEmpty || SlideSize.Width <= 0 ? 1.0 : ActualWidth / SlideSize.Width;

        protected override void Draw()
        {
            if (EditorViewModel == null || ViewModel?.Loaded != true)
                return;

            // The crop picture is drawn at the editor's size (its image takes the bitmap's size), as ExcelShapeEditor draws.
            DrawSelections();
            if (EditorViewModel.IsCrop)
                DrawCrop(RenderSize, new Rect(SlideSize));
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is PowerPointViewModel oldViewModel)
            {
                oldViewModel.SlideChanged -= ViewModel_SlideChanged;
                oldViewModel.SlideIndexChanged -= ViewModel_SlideChanged;
            }
            if (e.NewValue is PowerPointViewModel newViewModel)
            {
                newViewModel.SlideChanged += ViewModel_SlideChanged;
                newViewModel.SlideIndexChanged += ViewModel_SlideChanged;
            }
            EditorViewModel = ViewModel?.TextEditor;
        }

        /// <summary>
        /// The selection (made on the slide, by undo, on another slide) is the engine's: the handles follow it. While a
        /// change is open (a handle or the selection being dragged) the selection stays, and only its handles move.
        /// </summary>
        private void ViewModel_SlideChanged(object sender, EventArgs e)
        {
            if (EditorViewModel == null || ViewModel?.Loaded != true)
                return;

            if (!EditorViewModel.IsPerformingChanges)
                EditorViewModel.RefreshShapeSelection();
            Draw();
        }
    }
}
