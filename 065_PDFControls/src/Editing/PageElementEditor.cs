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
