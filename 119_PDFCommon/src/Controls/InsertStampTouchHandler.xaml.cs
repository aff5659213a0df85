/*
 * Shows a stamp preview image centred on the mouse while it moves over a document view. Create
 * builds the handler for a view and insertion flags; being added to a visual parent subscribes to
 * the view's mouse events, and removal unsubscribes them. SetStamp supplies the drawing and its
 * unscaled size, and SetScale resizes the preview from that size. Over an existing annotation the
 * preview is hidden unless the flags include OverlapExistingAnnotations.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using PDF.Controls;
using PDF.Controls.Annotations;

namespace PDFCommon.Controls
{
    public partial class InsertStampTouchHandler : UserControl
    {
        public InsertStampTouchHandler()
        {
            InitializeComponent();
        }

        protected DocumentView DocumentView { get; set; }

        public AnnotationInsertionFlags InsertionFlags { get; private set; }

        private Size StampSize { get; set; }

        /// <summary>
        /// Chains to the public constructor so InitializeComponent creates Preview before it is
        /// configured here.
        /// </summary>
        protected InsertStampTouchHandler(DocumentView documentView, AnnotationInsertionFlags mode) : this()
        {
            DocumentView = documentView;
            InsertionFlags = mode;

            Preview.Visibility = Visibility.Hidden;
            // Fill makes the drawing take exactly the Width and Height set by SetScale.
            Preview.Stretch = Stretch.Fill;
        }

        public void SetScale(double scale)
        {
            // The unscaled size times the scale, e.g. a 100 x 50 stamp at scale 1.5 gives 150 x
            // 75.
            Preview.Width = StampSize.Width * scale;
            Preview.Height = StampSize.Height * scale;
        }

        internal void SetStamp(Drawing drawing, Size size, double scale)
        {
            Preview.Source = new DrawingImage(drawing);

            StampSize = size;
            SetScale(scale);

            //calculate proper position after set image size
            Point mousePosition = Mouse.GetPosition(DocumentView);
            // The preview is shown only if the pointer is currently over something hit-testable in
            // the view.
            if (DocumentView.InputHitTest(mousePosition) is DependencyObject)
            {
                Preview.Visibility = Visibility.Visible;
                // The new size is not laid out yet, so the preview is centred now and again on its
                // next size change; the handler removes itself after one use.
                UpdatePreviewPosition(Mouse.GetPosition(this));
                Preview.SizeChanged -= InsertStampTouchHandler_SizeChanged;
                Preview.SizeChanged += InsertStampTouchHandler_SizeChanged;
            }
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Subscriptions follow the visual parent, so the handlers are removed when the control
            // leaves the tree.
            if (VisualParent != null)
                Attach();
            else
                Detach();
        }

        private void Attach()
        {
            DocumentView.MouseMove += DocumentView_MouseMove;
            DocumentView.MouseEnter += DocumentView_MouseEnter;
            DocumentView.MouseLeave += DocumentView_MouseLeave;
        }

        private void Detach()
        {
            DocumentView.MouseMove -= DocumentView_MouseMove;
            DocumentView.MouseEnter -= DocumentView_MouseEnter;
            DocumentView.MouseLeave -= DocumentView_MouseLeave;
        }

        private void DocumentView_MouseLeave(object sender, MouseEventArgs e)
        {
            Preview.Visibility = Visibility.Hidden;
        }

        private void DocumentView_MouseEnter(object sender, MouseEventArgs e)
        {
            Preview.Visibility = Visibility.Visible;
            UpdatePreviewPosition(e.GetPosition(this));
        }

        private bool IsAnnotationViewHit(Point hitPoint)
        {
            DependencyObject hit = DocumentView.InputHitTest(hitPoint) as DependencyObject;
            // Walks up the visual parents from the hit element, stopping at the document view or
            // at the root, and reports whether any of them is an annotation view.
            while (hit != null && hit != DocumentView)
            {
                if (hit is AnnotationView)
                    return true;

                hit = VisualTreeHelper.GetParent(hit);
            }

            return false;
        }

        private void DocumentView_MouseMove(object sender, MouseEventArgs e)
        {
            if (!InsertionFlags.HasFlag(AnnotationInsertionFlags.OverlapExistingAnnotations) &&
                IsAnnotationViewHit(e.GetPosition(DocumentView)))
            {
                Preview.Visibility = Visibility.Hidden;
                return;
            }

            Preview.Visibility = Visibility.Visible;
            UpdatePreviewPosition(e.GetPosition(this));
        }

        public static InsertStampTouchHandler Create(DocumentView documentView, AnnotationInsertionFlags mode)
        {
            InsertStampTouchHandler handler = new InsertStampTouchHandler(documentView, mode);
            return handler;
        }

        protected void UpdatePreviewPosition(Point point)
        {
            // Centres on the point using the laid-out size, e.g. point (200,120) with a 150 x 75
            // preview gives left 125, top 82.5.
            Canvas.SetLeft(Preview, point.X - Preview.ActualWidth / 2.0);
            Canvas.SetTop(Preview, point.Y - Preview.ActualHeight / 2.0);
        }

        private void InsertStampTouchHandler_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // One-shot: removed before repositioning, so later size changes do not move the
            // preview.
            Preview.SizeChanged -= InsertStampTouchHandler_SizeChanged;
            UpdatePreviewPosition(Mouse.GetPosition(this));
        }
    }
}
