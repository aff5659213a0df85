using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PDF.Controls.Annotations;

namespace PDF.Controls
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;

    /// <summary>
    /// The view of one page in the document view: the page's content (its PageViewportV2) and, above
    /// it, the views of the page's annotations, each placed over the annotation's box. It maps
    /// between the page's user space (PDF points, Y up) and its own device space (pixels, Y down)
    /// through the engine's transform of the page's content onto the view's size.
    /// </summary>
    public class PagePresentationView : Canvas
    {
        /// <summary>What an annotation's bitmap is drawn over.</summary>
        public enum AnnotationBackground
        {
            Empty,
            Content,
            ContentAndAnnotations
        }

        public PagePresentationView(DocumentView documentView, PDF.Page page)
        {
            DocumentView = documentView;
            Page = page;
            ViewportCtrl = new PageViewportV2 { Page = page };
            Children.Add(ViewportCtrl);
            ClipToBounds = true;
        }

        public DocumentView DocumentView { get; }

        public PDF.Page Page { get; }

        public PageViewportV2 ViewportCtrl { get; }

        public bool IsReadOnly => DocumentView != null && DocumentView.IsReadOnly;

        /// <summary>The part of the page that the container shows, in this view's coordinates.</summary>
        public Rect Viewport { get; set; }

        /// <summary>Where the open markup popout stands, in this view's coordinates.</summary>
        public Rect PopoutRect { get; set; }

        public PopoutView PopoutView { get; internal set; }

        public AnnotationView EditedAnnotationView => Children.OfType<AnnotationView>().FirstOrDefault(v => v.IsEditing);

        private PDF.Matrix UserToDevice => Page.MakeTransformMappingContentToRect(0, 0, ActualWidth, ActualHeight);

        public Point DevicePoint(PDF.Point userPoint)
        {
            var pt = UserToDevice.ConvertPoint(userPoint);
            return new Point(pt.X, pt.Y);
        }

        public PDF.Point UserPoint(Point devicePoint)
        {
            var m = UserToDevice;
            double det = m.ScaleX * m.ScaleY - m.ShearY * m.ShearX;
            if (det == 0)
                return new PDF.Point(0, 0);
            double x = devicePoint.X - m.TranslateX, y = devicePoint.Y - m.TranslateY;
            return new PDF.Point((x * m.ScaleY - y * m.ShearX) / det, (y * m.ScaleX - x * m.ShearY) / det);
        }

        /// <summary>The annotation's box on this view: its user-space rectangle mapped to device space.</summary>
        public Rect GetAnnotationRect(PDF.Annotation annotation)
        {
            var box = Page.AnnotationRect(annotation);
            return new Rect(DevicePoint(box.LowerLeft), DevicePoint(box.UpperRight));
        }

        /// <summary>Moves the view's annotation to rect (device space) and places the view over it.</summary>
        public void SetAnnotationRect(AnnotationView view, Rect rect)
        {
            var lowerLeft = UserPoint(rect.BottomLeft);
            var upperRight = UserPoint(rect.TopRight);
            Page.SetAnnotationRect(view.Annotation, new PDF.Rect(
                new PDF.Point(System.Math.Min(lowerLeft.X, upperRight.X), System.Math.Min(lowerLeft.Y, upperRight.Y)),
                new PDF.Point(System.Math.Max(lowerLeft.X, upperRight.X), System.Math.Max(lowerLeft.Y, upperRight.Y))));
            ArrangeAnnotationView(view);
            view.InvalidateContent();
        }

        /// <summary>Places the view over its annotation's box, grown by the view's inset on each side.</summary>
        public void ArrangeAnnotationView(AnnotationView view)
        {
            if (view.Annotation == null)
                return;
            var rect = GetAnnotationRect(view.Annotation);
            rect.Inflate(view.AnnotationInset, view.AnnotationInset);
            SetLeft(view, rect.X);
            SetTop(view, rect.Y);
            view.Width = rect.Width;
            view.Height = rect.Height;
        }

        public AnnotationView GetAnnotationView(PDF.Annotation annotation)
        {
            return Children.OfType<AnnotationView>().FirstOrDefault(v => annotation.Equals(v.Annotation));
        }

        /// <summary>Removes the view's annotation from the page, and the view from this one.</summary>
        public void DeleteAnnotation(AnnotationView view)
        {
            var annotation = view.Annotation;
            if (PopoutView != null && PopoutView.MarkupView == view)
                ClosePopout();
            Children.Remove(view);
            if (annotation != null)
            {
                Page.RemoveAnnotation(annotation, true);
                Page.Serialize();
                ViewportCtrl.InvalidateAnnotations();
            }
        }

        /// <summary>
        /// Ctrl+click on an annotation while another is edited: the edited one loses focus to the
        /// clicked one, which the document view focuses. False when no annotation is edited.
        /// </summary>
        public bool ToggleAnnotation(PDF.Annotation annotation)
        {
            var edited = EditedAnnotationView;
            if (edited == null || annotation.Equals(edited.Annotation))
                return false;
            var view = GetAnnotationView(annotation);
            return view != null && view.Focus();
        }

        /// <summary>Three device pixels, in user space: how near a point must be to hit an annotation.</summary>
        public double CalculateHitTolerance()
        {
            var p0 = UserPoint(new Point(0, 0));
            var p1 = UserPoint(new Point(3, 0));
            return System.Math.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));
        }

        /// <summary>
        /// The page drawn by the engine into a bitmap of the viewport's size (device space): the
        /// annotations only, or over the page's content, as background asks. The appearance mode is
        /// the annotation's own (the engine draws its current appearance).
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource LoadAnnotationBitmap(PDF.Annotation annotation, Rect viewport, PDF.Annotation.AppearanceMode mode, AnnotationBackground background)
        {
            int width = PageViewportV2.ContentPixelLength(viewport.Width), height = PageViewportV2.ContentPixelLength(viewport.Height);
            if (width <= 0 || height <= 0)
                return null;
            var t = Page.MakeTransformMappingContentToRect(-viewport.X, -viewport.Y, ActualWidth, ActualHeight);
            var flags = background == AnnotationBackground.Empty ? PDF.LoadContentFlags.Annotations
                : background == AnnotationBackground.Content ? PDF.LoadContentFlags.Foreground
                : PDF.LoadContentFlags.Foreground | PDF.LoadContentFlags.Annotations;
            using (var bitmap = new PDF.Bitmap(width, height))
            {
                Page.LoadBitmap(t, bitmap, flags);
                return System.Windows.Media.Imaging.BitmapSource.Create(bitmap.Width, bitmap.Height, 96, 96, PixelFormats.Bgra32, null,
                    bitmap.Pixels, bitmap.Width * bitmap.Height * 4, bitmap.Width * 4);
            }
        }

        public void ClosePopout()
        {
            if (PopoutView == null)
                return;
            Children.Remove(PopoutView);
            PopoutView = null;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            ViewportCtrl.Width = arrangeSize.Width;
            ViewportCtrl.Height = arrangeSize.Height;
            var size = base.ArrangeOverride(arrangeSize);
            foreach (var view in Children.OfType<AnnotationView>().ToList())
                ArrangeAnnotationView(view);
            return size;
        }
    }
}
