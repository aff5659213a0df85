using System;
using System.Windows;
using System.Windows.Media;
using MiraLor.Utils;

namespace PowerPoint
{
    /// <summary>
    /// The notes that IViewModelNotes describes, beside the slide editor: the current slide's notes drawn and hit through
    /// the engine's presentation (a hit there has the shapes editor edit the notes' text, which ITextEditor then types
    /// into), the slide whose notes they are, and the height of the window's notes pane.
    /// </summary>
    public partial class PowerPointViewModel : IViewModelNotes
    {
        private GridLength notesHeight = new GridLength(100);

        public event EventHandler SelectedNotesChanged;

        /// <summary>A hit at the point of the current slide's notes (model units): the notes' text is edited from there.</summary>
        public void NotesHit(Point point, int hitCount)
        {
            document.notesHit(Idx, point, hitCount);
            TextEditor.RequestTextChanged();
            SelectedNotesChanged?.Invoke(this, EventArgs.Empty);
            SlideChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The current slide's notes laid out at the box's width and drawn for the box (s, in pixels) from verticalOffset
        /// pixels down, at additionotenalScale pixels a model unit; neededPixelHeight is the height that the whole notes take.
        /// </summary>
        public ImageSource DrawNotes(Size s, double verticalOffset, ref int neededPixelHeight, ImageSource cache, double additionotenalScale, bool ignoreLeftMargin)
        {
            if (!Loaded || Idx >= SlideCount)
                return null;

            float width = (float)(s.Width / additionotenalScale);
            neededPixelHeight = (int)Math.Ceiling(document.getNotesHeight(Idx, width, ignoreLeftMargin) * additionotenalScale);
            return ShapesSheetEditorExtensions.Draw(s, new Rect(0, verticalOffset / additionotenalScale, width, s.Height / additionotenalScale), cache,
                (pixels, pixelWidth, pixelHeight, matrix, info) => document.drawNotes(Idx, width, ignoreLeftMargin, pixels, pixelWidth, pixelHeight, matrix, info));
        }

        /// <summary>The notes shown and edited are the current slide's: the slide of the index becomes the current one.</summary>
        public void SetNotesIndex(int idx)
        {
            if (idx != Idx)
                Idx = idx;
            SelectedNotesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The height of the window's notes pane (PPTViewer's notes row, which its splitter resizes).</summary>
        public GridLength NotesHeight
        {
            get => notesHeight;
            set => SetProperty(ref notesHeight, value);
        }
    }
}
