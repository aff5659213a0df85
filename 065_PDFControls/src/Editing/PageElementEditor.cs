using System;
using System.Collections.Generic;

namespace PDF.Controls.Editing
{
    /// <summary>
    /// The editor of the page content that is selected in the document view (one element, or a
    /// selection of several): what the windows ask of it, its place in the page's drawing order.
    /// Each move answers whether the order changed.
    /// </summary>
    public abstract class PageElementEditor
    {
        internal PageElementEditor(PageEditorView view, LayoutElement element)
        {
            View = view;
            LayoutElements = new List<LayoutElement> { element };
        }

        /// <summary>The page view whose content is edited.</summary>
        public PageEditorView View { get; }

        /// <summary>The edited elements, in the order they were selected.</summary>
        internal List<LayoutElement> LayoutElements { get; }

        /// <summary>The box of the edited content, in the space that CTM maps onto the page.</summary>
        public Rect BoundingBox { get; protected set; }

        public Matrix CTM { get; protected set; }

        public virtual void Focus()
        {
        }

        /// <summary>Pastes the clipboard's text into the edited content, where it holds text.</summary>
        public virtual void PastePlainText()
        {
        }

        public virtual bool CanUndo => false;

        public virtual bool CanRedo => false;

        public virtual bool SupportsHorizontalResizing => true;

        public virtual bool SupportsVerticalResizing => true;

        public bool IsReadOnly => View.IsReadOnly;

        public virtual bool SupportsRotation => true;

        /// <summary>Mirrors the edited content left to right, about the centre of its box.</summary>
        public void FlipHorizontally() => TransformAboutCenter(new Matrix(-1, 0, 0, 1, 0, 0));

        /// <summary>Mirrors the edited content top to bottom, about the centre of its box.</summary>
        public void FlipVertically() => TransformAboutCenter(new Matrix(1, 0, 0, -1, 0, 0));

        /// <summary>Turns the edited content by angle degrees about the centre of its box (a positive angle counterclockwise).</summary>
        public void Rotate(double angle)
        {
            double radians = angle * Math.PI / 180, cos = Math.Round(Math.Cos(radians), 12), sin = Math.Round(Math.Sin(radians), 12);
            TransformAboutCenter(new Matrix(cos, sin, -sin, cos, 0, 0));
        }

        /// <summary>Applies matrix to the edited elements in page space, with the centre of the box (mapped by CTM) kept in place.</summary>
        private void TransformAboutCenter(Matrix matrix)
        {
            if (IsReadOnly)
                return;
            var center = new Point(BoundingBox.Left + BoundingBox.Width / 2, BoundingBox.Bottom + BoundingBox.Height / 2) * CTM;
            var transform = new Matrix(1, 0, 0, 1, -center.X, -center.Y) * matrix * new Matrix(1, 0, 0, 1, center.X, center.Y);
            foreach (var element in LayoutElements)
                View.Layout.Transform(element, transform);
            View.Layout.SaveChanges();
            OnTransformEnd();
            UpdateView();
        }

        internal virtual void OnTransformEnd()
        {
        }

        /// <summary>Redraws the selection's highlight around the edited content.</summary>
        protected virtual void UpdateView()
        {
        }

        protected void OnZOrderChangeStart()
        {
        }

        protected void OnZOrderChangeEnd()
        {
        }

        public abstract bool CanBringForward { get; }

        public abstract bool CanSendBackward { get; }

        public abstract bool BringToFront();

        public abstract bool SendToBack();

        public abstract bool BringForward();

        public abstract bool SendBackward();
    }
}
