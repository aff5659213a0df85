using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Provides an adorner that displays a visual element over the adorned element.
    /// </summary>
    public class SideBarPopupAdorner : Adorner
    {
        #region Fields

        /// <summary>
        /// Holds the single content presenter; VisualChildrenCount and GetVisualChild read from it,
        /// so only visuals added here are drawn.
        /// </summary>
        private VisualCollection visuals;

        /// <summary>
        /// Contains the visual template the adorner uses when displaying its content.
        /// </summary>
        private ContentPresenter contentPresenter;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SideBarPopupAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">The ui element that the adorner adorns.</param>
        /// <param name="visualAdorner">The visual adorner.</param>
        public SideBarPopupAdorner(UIElement adornedElement, FrameworkElement visualAdorner)
            : base(adornedElement)
        {
            visuals = new VisualCollection(this);
            contentPresenter = new ContentPresenter();
            // Adding the presenter makes it a visual child of the adorner; without this its
            // content would not be rendered.
            visuals.Add(contentPresenter);
            this.Content = visualAdorner;
            // Mouse input passes through the overlay to the elements underneath.
            this.IsHitTestVisible = false;
        }

        /// <summary>
        /// Gets or sets the content that will be displayed in the control.
        /// </summary>
        /// <value>The content.</value>
        public object Content
        {
            get
            {
                return this.contentPresenter.Content;
            }
            set
            {
                this.contentPresenter.Content = value;
            }
        }

        /// <summary>
        /// Returns the number of child visuals.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }

        /// <summary>
        /// Returns the visul child of the adorner, given an index.
        /// </summary>
        /// <param name="index">The index of the child visual.</param>
        /// <returns>The visual child of the adorner.</returns>
        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 exists, since the constructor adds one visual.
            return visuals[index];
        }

        /// <summary>
        /// Returns a <see cref="Size"/> use by parent elements.
        /// </summary>
        protected override Size MeasureOverride(System.Windows.Size constraint)
        {
            // The adorned element must be a FrameworkElement, otherwise the cast yields null and
            // this throws.
            return new Size(constraint.Width, (this.AdornedElement as FrameworkElement).ActualHeight);
        }

        /// <summary>
        /// Organize the internal UI elements of the adorned element.
        /// </summary>
        protected override Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // The presenter fills the whole arranged area, starting at the top-left corner of the
            // adorned element.
            this.contentPresenter.Arrange(new Rect(new Point(0, 0), finalSize));
            return this.contentPresenter.RenderSize;
        }
    }
}
