/*
 * Shows a stamp preview image that follows the mouse over a DocumentView. Attach adds the control
 * as a layer and hooks the view's mouse events, and Detach undoes both. SetStamp supplies the
 * drawing and its unscaled size, and SetScale sizes the preview to that size times a scale. The
 * preview is hidden when the pointer leaves the view. It is also hidden over an existing
 * annotation unless InsertionFlags include AllowAtTopOfAnnotation.
 */
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PDFApp.Controls
{
    public partial class InsertStampTouchHandler : UserControl
    {
        public InsertStampTouchHandler()
        {
            InitializeComponent();
        }

        protected DocumentView DocumentView { get; set; }
        Size StampSize { get; set; }

        /// <summary>
        /// The preview stays collapsed until the pointer enters the view. Stretch.Fill makes the
        /// drawing fill whatever Width and Height SetScale assigns.
        /// </summary>
        protected InsertStampTouchHandler(DocumentView documentView, AnnotationInsertionFlags mode)
            : this()
        {
            DocumentView = documentView;
            InsertionFlags = mode;
            Preview.Visibility = Visibility.Collapsed;
            Preview.Stretch = Stretch.Fill;
        }

        public AnnotationInsertionFlags InsertionFlags { get; private set; }

        /// <summary>
        /// Multiplies StampSize as stored by SetStamp; before SetStamp it is the default size, so
        /// the preview gets zero width and height.
        /// </summary>
        public void SetScale(double scale)
        {
            Preview.Width = StampSize.Width * scale;
            Preview.Height = StampSize.Height * scale;
        }

        internal void SetStamp(Drawing drawing, Size size, double scale)
        {
            Preview.Source = new DrawingImage(drawing);
            StampSize = size;
            SetScale(scale);
        }

        /// <summary>
        /// Detach removes exactly what Attach adds; a second Attach without a Detach in between
        /// subscribes each handler again.
        /// </summary>
        public void Attach()
        {
            DocumentView.AddLayer(this);
            DocumentView.MouseMove += DocumentView_MouseMove;
            DocumentView.MouseEnter += DocumentView_MouseEnter;
            DocumentView.MouseLeave += DocumentView_MouseLeave;
        }

        public void Detach()
        {
            DocumentView.MouseMove -= DocumentView_MouseMove;
            DocumentView.MouseEnter -= DocumentView_MouseEnter;
            DocumentView.MouseLeave -= DocumentView_MouseLeave;
            DocumentView.RemoveLayer(this);
        }

        void DocumentView_MouseLeave(object sender, MouseEventArgs e)
        {
            Preview.Visibility = Visibility.Collapsed;
        }

        void DocumentView_MouseEnter(object sender, MouseEventArgs e)
        {
            Preview.Visibility = Visibility.Visible;
            UpdatePreviewPosition(e.GetPosition(this));
        }

        /// <summary>
        /// Walks up the visual tree from the element hit at the point until it reaches
        /// DocumentView. Returns true if any element on the way is an AnnotationView.
        /// </summary>
        bool IsAnnotationViewHit(Point hitPoint)
        {
            for (DependencyObject dependencyObject = DocumentView.InputHitTest(hitPoint) as DependencyObject; dependencyObject != null && dependencyObject != DocumentView; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
            {
                if (dependencyObject is AnnotationView)
                    return true;
            }
            return false;
        }

        void DocumentView_MouseMove(object sender, MouseEventArgs e)
        {
            // The hit test uses coordinates relative to DocumentView, while the preview is
            // positioned in this layer's own coordinates.
            if  (((InsertionFlags & AnnotationInsertionFlags.AllowAtTopOfAnnotation) == AnnotationInsertionFlags.None)
                && IsAnnotationViewHit(e.GetPosition(DocumentView)))
            {
                Preview.Visibility = Visibility.Collapsed;
            }
            else
            {
                Preview.Visibility = Visibility.Visible;
                UpdatePreviewPosition(e.GetPosition(this));
            }
        }

        public static InsertStampTouchHandler Create(DocumentView documentView, AnnotationInsertionFlags mode)
        {
            return new InsertStampTouchHandler(documentView, mode);
        }

        /// <summary>
        /// Centers the preview on the point by subtracting half its rendered size. ActualWidth
        /// comes from the last layout pass, so right after SetScale it can still hold the previous
        /// size.
        /// </summary>
        protected void UpdatePreviewPosition(Point point)
        {
            Canvas.SetLeft(Preview, point.X - Preview.ActualWidth / 2);
            Canvas.SetTop(Preview, point.Y - Preview.ActualHeight / 2);
        }
    }
}
