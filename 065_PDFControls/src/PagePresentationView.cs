using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PDF.Controls.Annotations;

namespace PDF.Controls
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;

    /// <summary>
    /// The view of one page in the document view: the page's content (its PageViewportV2) and, above
    /// it, the views of the page's annotations, each placed over the annotation's box, and the
    /// highlights of the selected text and of the searched text's matches. It maps between the page's
    /// user space (PDF points, Y up) and its own device space (pixels, Y down) through the engine's
    /// transform of the page's content onto the view's size. The pages' provider (PagesProvider)
    /// makes one for each page in view and hands it its page.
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

        private PDF.Page mPage;
        private readonly System.Windows.Shapes.Path mSearchHighlight = new System.Windows.Shapes.Path { Fill = new SolidColorBrush(Color.FromArgb(0x60, 0xFF, 0xC1, 0x07)), IsHitTestVisible = false };
        private readonly System.Windows.Shapes.Path mSelectionHighlight = new System.Windows.Shapes.Path { Fill = new SolidColorBrush(Color.FromArgb(0x50, 0x33, 0x99, 0xFF)), IsHitTestVisible = false };
        private int mSelectionAnchor, mSelectionCaret;
        private string mHighlightedText;
        private SearchFlags mHighlightFlags;
        private List<ContentRange> mUriRanges;

        public PagePresentationView()
        {
            ViewportCtrl = new PageViewportV2();
            Children.Add(ViewportCtrl);
            Children.Add(mSearchHighlight);
            Children.Add(mSelectionHighlight);
            ClipToBounds = true;
        }

        /// <summary>The document view that shows the page (set when its pages' provider adds the view).</summary>
        public DocumentView DocumentView { get; internal set; }

        /// <summary>
        /// The page shown; null once the view is released. A new page brings the views of its
        /// annotations, and no selection or highlight of the page before.
        /// </summary>
        public PDF.Page Page
        {
            get { return mPage; }
            set
            {
                if (mPage == value)
                    return;
                mPage = value;
                ViewportCtrl.Page = value;
                mSelectionAnchor = mSelectionCaret = 0;
                mUriRanges = null;
                ReloadAnnotationViews();
                UpdateHighlights();
            }
        }

        public PageViewportV2 ViewportCtrl { get; }

        public bool IsReadOnly { get; set; }

        /// <summary>Where the page comes in the tab order of the pages (its number).</summary>
        public int TabIndex
        {
            get { return KeyboardNavigation.GetTabIndex(this); }
            set { KeyboardNavigation.SetTabIndex(this, value); }
        }

        public Brush BorderBrush { get; set; }

        public Thickness BorderThickness { get; set; }

        /// <summary>Whether URIs written in the page's text act as links (see UriRanges).</summary>
        public bool IdentifyURIs { get; set; }

        private Rect mViewport;

        /// <summary>
        /// The part of the page that the container shows, in this view's coordinates: the page's
        /// viewport covers it and shows the page at this view's size from there.
        /// </summary>
        public Rect Viewport
        {
            get { return mViewport; }
            set
            {
                mViewport = value;
                SetLeft(ViewportCtrl, value.X);
                SetTop(ViewportCtrl, value.Y);
                ViewportCtrl.Width = value.Width;
                ViewportCtrl.Height = value.Height;
                ViewportCtrl.ApplyTemplate();
                ViewportCtrl.SetContentSize(ActualWidth, ActualHeight);
                ViewportCtrl.SetContentOffset(value.X, value.Y);
            }
        }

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

        /// <summary>
        /// The view of the page's annotation. The views of the annotations that the page holds are
        /// made with the page; one made here is the view of an annotation just added (new).
        /// </summary>
        public AnnotationView GetAnnotationView(PDF.Annotation annotation)
        {
            return Children.OfType<AnnotationView>().FirstOrDefault(v => annotation.Equals(v.Annotation)) ?? AddAnnotationView(annotation, true);
        }

        private void ReloadAnnotationViews()
        {
            PopoutView = null;
            foreach (var child in Children.OfType<FrameworkElement>().Where(c => c is AnnotationView || c is PopoutView).ToList())
                Children.Remove(child);
            if (mPage == null)
                return;
            foreach (var annotation in mPage.Annotations)
                AddAnnotationView(annotation, false);
        }

        /// <summary>Reloads the views of the page's annotations (another kind of view for them, see PageEditorView.AnnotationsMode).</summary>
        internal void ReloadAnnotations() => ReloadAnnotationViews();

        private AnnotationView AddAnnotationView(PDF.Annotation annotation, bool isNew)
        {
            var view = CreateAnnotationView(annotation);
            if (view == null)
                return null;
            view.IsNewAnnotation = isNew;
            view.Annotation = annotation;
            Children.Add(view);
            ArrangeAnnotationView(view);
            DocumentView?.OnAnnotationViewCreated(view);
            return view;
        }

        /// <summary>
        /// The view of an annotation, by its type: form fields by their field, markups by their kind;
        /// a popup has none (it shows through its markup's popout).
        /// </summary>
        protected virtual AnnotationView CreateAnnotationView(PDF.Annotation annotation)
        {
            switch (annotation)
            {
                case PDF.WidgetAnnotation widget:
                    switch (widget.Field)
                    {
                        case PDF.TextFormField _: return new TextWidget();
                        case PDF.ChoiceFormField choice: return choice.IsCombo ? new ComboWidget() : new ListWidget();
                        case PDF.SignatureFormField _: return new SignatureWidget();
                        case PDF.ButtonFormField _: return new ButtonWidget();
                        default: return new WidgetView();
                    }
                case PDF.LinkAnnotation _: return new LinkAnnotationView();
                case PDF.FreeTextAnnotation _: return new FreeTextEditor();
                case PDF.LineAnnotation _: return new LineAnnotationView();
                case PDF.PolygonAnnotation _: return new PolygonAnnotationView();
                case PDF.PolylineAnnotation _: return new PolylineAnnotationView();
                case PDF.ShapeAnnotation _: return new ShapeAnnotationView();
                case PDF.InkAnnotation _: return new InkAnnotationView();
                case PDF.StampAnnotation _: return new StampEditor();
                case PDF.TextAnnotation _: return new TextAnnotationView();
                case PDF.FileAttachmentAnnotation _: return new FileAttachmentView();
                case PDF.SoundAnnotation _: return new SoundAnnotationView();
                case PDF.RedactAnnotation _: return new RedactAnnotationView();
                case PDF.MarkupAnnotation _: return new MarkupAnnotationView();
                default: return null;
            }
        }

        /// <summary>
        /// The drag that selects page content objects under a press (ScrollablePagesContainer). The
        /// content editor's selection drag (PageElementDragHandler, with the engine's hit test of the
        /// page's layout elements) is in no part: there is none, and the press goes on to the text
        /// selection and the links.
        /// </summary>
        internal IDragHandler CreateObjectsSelectionDragHandleer()
        {
            return null;
        }

        /// <summary>
        /// The offset in the page's text of the character at point (this view's); with approximate,
        /// the nearest one. False when the page has no text there.
        /// </summary>
        public bool GetTextOffset(Point point, bool approximate, out int offset)
        {
            offset = 0;
            var text = Page?.GetText(true);
            return text != null && text.GetOffset(UserPoint(point), approximate, out offset);
        }

        /// <summary>
        /// Marks one end of the selected text at offset: the anchor, or with keepAnchor the caret
        /// (the pages' provider sets both, the anchor first).
        /// </summary>
        public void SetCursor(int offset, bool keepAnchor)
        {
            if (!keepAnchor)
                mSelectionAnchor = offset;
            mSelectionCaret = offset;
            UpdateHighlights();
        }

        /// <summary>Highlights every match of text (null for none) in the page's text, matched as flags say.</summary>
        public void HighlightText(string text, SearchFlags flags)
        {
            mHighlightedText = string.IsNullOrEmpty(text) ? null : text;
            mHighlightFlags = flags;
            UpdateHighlights();
        }

        /// <summary>
        /// The ranges of the page's text that are URIs (http, https or www. up to the next space),
        /// while IdentifyURIs; null otherwise or while the page has no text.
        /// </summary>
        public IReadOnlyList<ContentRange> UriRanges
        {
            get
            {
                var text = IdentifyURIs ? Page?.GetText() : null;
                if (text == null)
                    return null;
                if (mUriRanges == null)
                {
                    mUriRanges = new List<ContentRange>();
                    foreach (Match match in UriPattern.Matches(text.Extract(0, text.ContentLength)))
                        mUriRanges.Add(new ContentRange { Offset = match.Index, Length = match.Length });
                }
                return mUriRanges;
            }
        }

        private static readonly Regex UriPattern = new Regex(@"\b(https?://|www\.)[^\s<>""]*[^\s<>"".,;:!?)\]]", RegexOptions.IgnoreCase);

        /// <summary>The URI written in the page's text at offset (see UriRanges); null when none is there.</summary>
        public string GetUri(int offset)
        {
            foreach (var range in UriRanges ?? new List<ContentRange>())
            {
                if (offset < range.Offset || offset >= range.Offset + range.Length)
                    continue;
                var uri = Page.GetText().Extract(range.Offset, range.Length);
                return uri.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + uri : uri;
            }
            return null;
        }

        /// <summary>Draws the selected text's and the matches' boxes from the page's text, in this view's space.</summary>
        private void UpdateHighlights()
        {
            var text = Page?.GetText();
            mSelectionHighlight.Data = text == null || mSelectionAnchor == mSelectionCaret ? null
                : TextGeometry(text, new[] { new ContentRange { Offset = System.Math.Min(mSelectionAnchor, mSelectionCaret), Length = System.Math.Abs(mSelectionCaret - mSelectionAnchor) } });
            mSearchHighlight.Data = text == null || mHighlightedText == null ? null
                : TextGeometry(text, text.FindAll(mHighlightedText, (mHighlightFlags & SearchFlags.MatchCase) != 0, (mHighlightFlags & SearchFlags.MatchWholeWord) != 0));
        }

        private Geometry TextGeometry(PDF.PageRichText text, IEnumerable<ContentRange> ranges)
        {
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                foreach (var range in ranges)
                {
                    foreach (var quad in text.Quadrilaterals(range.Offset, range.Length))
                    {
                        context.BeginFigure(DevicePoint(quad.Point1), true, true);
                        context.PolyLineTo(new[] { DevicePoint(quad.Point2), DevicePoint(quad.Point3), DevicePoint(quad.Point4) }, false, false);
                    }
                }
            }
            return geometry;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (BorderBrush != null && BorderThickness.Left > 0)
                drawingContext.DrawRectangle(null, new Pen(BorderBrush, BorderThickness.Left), new Rect(RenderSize));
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

        private Size mHighlightedSize;

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var size = base.ArrangeOverride(arrangeSize);
            foreach (var view in Children.OfType<AnnotationView>().ToList())
                ArrangeAnnotationView(view);
            if (arrangeSize != mHighlightedSize)
            {
                mHighlightedSize = arrangeSize;
                UpdateHighlights();
            }
            return size;
        }
    }
}
