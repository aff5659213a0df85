using System;
using System.Windows;
using System.Windows.Input;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    using Cursors = System.Windows.Input.Cursors;

    /// <summary>
    /// Drag handler of one annotation view: moves the annotation's box, or resizes it by the edge or
    /// corner under the pointer, in the page view's device coordinates. The polyline, line, ink and
    /// stamp editors derive from it. An insertion editor (DocumentView.InsertAnnotation) has no view
    /// yet: its first drag adds its annotation under the pointer (InsertAnnotationAtPoint).
    /// </summary>
    public class AnnotationBoundingBoxEditor : IDragHandler
    {
        /// <summary>Distance, in device pixels, within which an edge of the box grabs the pointer.</summary>
        protected const double GripSize = 5.0;

        protected DraggingFlags mDraggingFlags;
        protected double mX0;
        protected double mY0;
        private Rect mInitialRect;
        private Point mLastPoint;

        public AnnotationBoundingBoxEditor()
        {
        }

        public AnnotationBoundingBoxEditor(AnnotationView annotationView)
        {
            AnnotationView = annotationView;
        }

        /// <summary>Raised when the container lets the editor go.</summary>
        public event EventHandler Close;

        public AnnotationView AnnotationView { get; set; }

        /// <summary>The type of the annotation that the editor inserts; null for the editor of an existing annotation.</summary>
        internal Type InsertedAnnotationType { get; set; }

        /// <summary>How the editor inserts (see DocumentView.InsertAnnotation).</summary>
        internal AnnotationInsertionFlags InsertionFlags { get; set; }

        /// <summary>
        /// The editor of an annotation of type: lines, polygons, polylines, ink and stamps have their
        /// own; the others move and resize their box.
        /// </summary>
        internal static AnnotationBoundingBoxEditor ForAnnotationType(Type type)
        {
            if (typeof(PDF.LineAnnotation).IsAssignableFrom(type))
                return new LineBoundingBoxEditor();
            if (typeof(PDF.PolygonAnnotation).IsAssignableFrom(type))
                return new PolygonBoundingBoxEditor();
            if (typeof(PDF.PolylineAnnotation).IsAssignableFrom(type))
                return new PolylineBoundingBoxEditor();
            if (typeof(PDF.InkAnnotation).IsAssignableFrom(type))
                return new FreeDrawEditor();
            if (typeof(PDF.StampAnnotation).IsAssignableFrom(type))
                return new StampBoundingBoxEditor();
            return new AnnotationBoundingBoxEditor();
        }

        /// <summary>
        /// Adds an annotation of the inserted type at point (pageView's device space) to pageView's
        /// page, through Page.AddAnnotation, and makes its view (new, handled by this editor) the
        /// one this editor drags; the view takes the focus when the insertion asks for an interactive
        /// editor. False when the editor inserts nothing or there is no page to insert on.
        /// </summary>
        protected bool InsertAnnotationAtPoint(PagePresentationView pageView, Point point)
        {
            if (InsertedAnnotationType == null || pageView?.Page == null || pageView.IsReadOnly)
                return false;
            var at = pageView.UserPoint(point);
            var annotation = pageView.Page.AddAnnotation(DocumentView.AnnotationTypeOf(InsertedAnnotationType), at.X, at.Y, at.X, at.Y);
            var view = pageView.GetAnnotationView(annotation);
            if (view == null)
                return false;
            view.DragHandler = this;
            AnnotationView = view;
            if ((InsertionFlags & AnnotationInsertionFlags.InteractiveEditor) != 0)
                view.Focus();
            return true;
        }

        public PDF.Annotation Annotation => AnnotationView?.Annotation;

        public PagePresentationView PageView => AnnotationView?.PagePresentationView;

        public UIElement Page => PageView;

        public bool IsDragging => mDraggingFlags != DraggingFlags.Empty;

        /// <summary>Free while a new annotation is drawn, None while an existing one is edited.</summary>
        public ResizeMode ResizeMode { get; set; } = ResizeMode.None;

        public virtual Cursor DefaultCursor => Cursors.Arrow;

        /// <summary>Whether Shift, held at the start of a drag, keeps the box's aspect ratio.</summary>
        protected virtual bool ShouldShiftChangeDraggingFlags => true;

        protected bool CheckDraggingMode(DraggingFlags flags)
        {
            return (mDraggingFlags & flags) == flags;
        }

        public virtual DraggingFlags GetDraggingFlags(Point pt, Rect annotationBox, bool newAnnotation = false)
        {
            // A new annotation grows from its first corner, which stays where the press was.
            if (newAnnotation)
                return DraggingFlags.ResizeRight | DraggingFlags.ResizeBottom;
            if (AnnotationView == null || AnnotationView.IsReadOnly || AnnotationView.IsLocked)
                return DraggingFlags.Empty;
            Rect grip = annotationBox;
            grip.Inflate(GripSize, GripSize);
            if (annotationBox.IsEmpty || !grip.Contains(pt))
                return DraggingFlags.Empty;
            DraggingFlags flags = DraggingFlags.Empty;
            if (AnnotationView.IsAnnotationResizable)
            {
                if (System.Math.Abs(pt.X - annotationBox.Left) <= GripSize)
                    flags |= DraggingFlags.ResizeLeft;
                else if (System.Math.Abs(pt.X - annotationBox.Right) <= GripSize)
                    flags |= DraggingFlags.ResizeRight;
                if (System.Math.Abs(pt.Y - annotationBox.Top) <= GripSize)
                    flags |= DraggingFlags.ResizeTop;
                else if (System.Math.Abs(pt.Y - annotationBox.Bottom) <= GripSize)
                    flags |= DraggingFlags.ResizeBottom;
            }
            if (flags == DraggingFlags.Empty && AnnotationView.IsAnnotationMovable)
                flags = DraggingFlags.Move;
            return flags;
        }

        public virtual bool DragStart(UIElement page, Point point)
        {
            if (AnnotationView == null && !InsertAnnotationAtPoint(page as PagePresentationView, point))
                return false;
            if (PageView == null || page != PageView)
                return false;
            mInitialRect = PageView.GetAnnotationRect(Annotation);
            mDraggingFlags = GetDraggingFlags(point, mInitialRect, AnnotationView.IsNewAnnotation);
            if (mDraggingFlags == DraggingFlags.Empty)
                return false;
            if (ShouldShiftChangeDraggingFlags && (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                mDraggingFlags |= DraggingFlags.KeepAspectRatio;
            mX0 = point.X;
            mY0 = point.Y;
            mLastPoint = point;
            AnnotationView.OnDragStarted();
            return true;
        }

        public virtual void Drag(Point point)
        {
            if (!IsDragging)
                return;
            mLastPoint = point;
            double dx = point.X - mX0, dy = point.Y - mY0;
            double left = mInitialRect.Left, top = mInitialRect.Top, right = mInitialRect.Right, bottom = mInitialRect.Bottom;
            if (mDraggingFlags == DraggingFlags.Move || mDraggingFlags == (DraggingFlags.Move | DraggingFlags.KeepAspectRatio))
            {
                left += dx; right += dx; top += dy; bottom += dy;
            }
            else
            {
                if (CheckDraggingMode(DraggingFlags.ResizeLeft)) left += dx;
                if (CheckDraggingMode(DraggingFlags.ResizeRight)) right += dx;
                if (CheckDraggingMode(DraggingFlags.ResizeTop)) top += dy;
                if (CheckDraggingMode(DraggingFlags.ResizeBottom)) bottom += dy;
                if (CheckDraggingMode(DraggingFlags.KeepAspectRatio) && mInitialRect.Width > 0 && mInitialRect.Height > 0)
                {
                    // The height follows the width, from the corner that stays in place.
                    double height = System.Math.Abs(right - left) * mInitialRect.Height / mInitialRect.Width;
                    if (CheckDraggingMode(DraggingFlags.ResizeTop))
                        top = bottom - (top <= bottom ? height : -height);
                    else
                        bottom = top + (bottom >= top ? height : -height);
                }
            }
            bool swappedHorizontally = right < left, swappedVertically = bottom < top;
            var rect = new Rect(new Point(left, top), new Point(right, bottom));
            PageView.SetAnnotationRect(AnnotationView, rect);
            AnnotationView.OnDragging(mDraggingFlags, swappedHorizontally, swappedVertically);
        }

        public virtual void DragStop(Point point)
        {
            if (!IsDragging)
                return;
            mDraggingFlags = DraggingFlags.Empty;
            AnnotationView.SaveChanges();
            AnnotationView.OnDragStopped();
        }

        /// <summary>Drags on so that matchPoint, a point of the annotation, lands on pointToSnapTo.</summary>
        public virtual void SnapTo(Point pointToSnapTo, Point matchPoint, DraggingEventArgs args)
        {
            Drag(new Point(mLastPoint.X + pointToSnapTo.X - matchPoint.X, mLastPoint.Y + pointToSnapTo.Y - matchPoint.Y));
        }

        public virtual Cursor QueryCursor(Point point)
        {
            if (AnnotationView == null || PageView == null)
                return null;
            var flags = GetDraggingFlags(point, PageView.GetAnnotationRect(Annotation), false) & ~DraggingFlags.KeepAspectRatio;
            switch (flags)
            {
                case DraggingFlags.Empty:
                    return null;
                case DraggingFlags.Move:
                    return Cursors.SizeAll;
                case DraggingFlags.ResizeLeft | DraggingFlags.ResizeTop:
                case DraggingFlags.ResizeRight | DraggingFlags.ResizeBottom:
                    return Cursors.SizeNWSE;
                case DraggingFlags.ResizeRight | DraggingFlags.ResizeTop:
                case DraggingFlags.ResizeLeft | DraggingFlags.ResizeBottom:
                    return Cursors.SizeNESW;
                case DraggingFlags.ResizeLeft:
                case DraggingFlags.ResizeRight:
                    return Cursors.SizeWE;
                case DraggingFlags.ResizeTop:
                case DraggingFlags.ResizeBottom:
                    return Cursors.SizeNS;
                default:
                    return Cursors.Cross;
            }
        }

        public virtual bool ShouldStopDragging(Point currentPoint, int clickTimestamp)
        {
            return true;
        }

        public virtual void OnAttach(PagesContainer container)
        {
        }

        public virtual void OnDettach(PagesContainer container)
        {
            Close?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The point on the nearest of the eight directions (every 45 degrees) from anchor, at the
        /// pointer's distance along it.
        /// </summary>
        protected Point FindNearestPoint(Point anchor, Point point)
        {
            double dx = point.X - anchor.X, dy = point.Y - anchor.Y;
            double step = System.Math.PI / 4;
            double angle = System.Math.Round(System.Math.Atan2(dy, dx) / step) * step;
            double length = dx * System.Math.Cos(angle) + dy * System.Math.Sin(angle);
            return new Point(anchor.X + length * System.Math.Cos(angle), anchor.Y + length * System.Math.Sin(angle));
        }
    }
}
