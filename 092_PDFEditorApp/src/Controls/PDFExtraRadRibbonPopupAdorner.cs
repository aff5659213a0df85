/*
 * Adorner that shows any content above an element through one ContentPresenter kept in its own
 * VisualCollection. It asks for the full available width and a fixed height of 72, and it arranges
 * the presenter over the whole final size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace PDFEditorApp.Controls
{
    public class PDFExtraRadRibbonPopupAdorner : Adorner
    {
        private VisualCollection Visuals;
        private ContentPresenter ContentPresenter;

        public PDFExtraRadRibbonPopupAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Passing this as the parent makes the presenter a visual child; GetVisualChild and
            // VisualChildrenCount expose it at index 0 only.
            this.Visuals = new VisualCollection(this);
            this.ContentPresenter = new ContentPresenter();
            this.Visuals.Add(this.ContentPresenter);
        }

        public PDFExtraRadRibbonPopupAdorner(UIElement adornedElement, Visual content)
            : this(adornedElement)
        {
            this.Content = content;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The height is fixed at 72 whatever the content; the presenter is not measured here.
            Size measureSize = new Size(constraint.Width, 72);
            return measureSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.ContentPresenter.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            // Returns the presenter's RenderSize rather than finalSize as the adorner's arranged
            // size.
            return this.ContentPresenter.RenderSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.Visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return this.Visuals.Count;
            }
        }

        /// <summary>
        /// Content is passed straight through to the presenter.
        /// </summary>
        public object Content
        {
            get
            {
                return this.ContentPresenter.Content;
            }
            set
            {
                this.ContentPresenter.Content = value;
            }
        }
    }
}
