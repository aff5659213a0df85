/*
 * Presents a PDF text form field widget as an editable WPF control. A template-supplied editor
 * handles keystrokes, caret and selection, and calls back through ITextPresenter; this class
 * answers by forwarding to the widget annotation and converting between page coordinates and WPF
 * points. Two template scroll bars mirror the widget's own text box scroll offset: UpdateScollbars
 * sizes them from the text box and content sizes, and ScrollTo moves the widget's content and both
 * bars together. Editing begins when the editor gains focus and ends when focus leaves both the
 * view and the editor. Members that touch the editor or scroll bars rely on the template parts
 * that OnApplyTemplate stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PDF;
using Point = PDF.Point;
using Colors = System.Windows.Media.Colors;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Image = System.Windows.Controls.Image;
using PDF.Controls.Helpers;

namespace PDF.Controls.Annotations
{
    /// <summary>
    /// Most ITextPresenter members are implemented explicitly, so they are reached only through the
    /// interface, which the editor receives in OnEditorGotFocus.
    /// </summary>
    public class TextWidget : WidgetView, ITextPresenter
    {
        private TextEditorBase Editor { get; set; }
        private ScrollBar HorizontalScrollBar { get; set; }
        private ScrollBar VerticalScrollBar { get; set; }
        /// <summary>
        /// Mirrors the field's DoNotScroll flag and is read once when the template is applied. When
        /// true, caret moves never scroll the content and UpdateScollbars leaves both bars
        /// collapsed.
        /// </summary>
        private bool disableScroll = false;

        public TextWidget()
            : base()
        {
            DefaultStyleKey = typeof(TextWidget);
            // The view itself is skipped by Tab, so keyboard focus goes to the editor inside it.
            IsTabStop = false;
            // Tab order is resolved locally within this control's subtree.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
        }

        public override void OnApplyTemplate()
        {
            // A widget whose field is not a TextFormField gets disableScroll false and a
            // single-line editor.
            TextFormField field = Widget.Field as TextFormField;
            disableScroll = (field != null) && field.DoNotScroll;
            HorizontalScrollBar = GetTemplateChild("HorizontalScrollBar") as ScrollBar;
            VerticalScrollBar = GetTemplateChild("VerticalScrollBar") as ScrollBar;
            // Both bars share one handler; OnScroll tells them apart by sender.
            HorizontalScrollBar.Scroll += OnScroll;
            VerticalScrollBar.Scroll += OnScroll;

            Editor = GetTemplateChild("Editor") as TextEditorBase;
            Editor.CaretPositionChanged += OnCaretPositionChanged;
            Editor.GotFocus += OnEditorGotFocus;
            Editor.LostFocus += OnEditorLostFocus;

            // The multiline flag also gates scroll bar visibility in UpdateScollbars and
            // OnStartEditing.
            Editor.IsMultiline = (field != null) && field.IsMultiline;

            // Runs after Editor is stored because the base override can call OnIsReadOnlyChanged,
            // and the override of that method here writes Editor.IsReadOnly.
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Starts an editing session when the editor gets focus: it hands this view to the editor
        /// as presenter, recomputes the scroll ranges, then copies the widget's current content
        /// offset into the bars.
        /// </summary>
        private void OnEditorGotFocus(object sender, RoutedEventArgs e)
        {
            StartEditing();
            Editor.SetContent(this, this);
            UpdateScollbars();
            // The bars take the widget's stored offset rather than zero, so re-entering a field
            // shows the text where it was last scrolled.
            Page.TextBoxContentOffset(Widget, out double x, out double y);
            HorizontalScrollBar.Value = x;
            VerticalScrollBar.Value = y;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            
            // Focus on the view is forwarded to the editor, which then raises OnEditorGotFocus.
            Editor.Focus();
        }

        /// <summary>
        /// Ends editing only when ContainsFocus is false, meaning neither the view nor the editor
        /// holds focus.
        /// </summary>
        private void OnEditorLostFocus(object sender, RoutedEventArgs e)
        {
            // ignore if just moving from view to editor
            if (!ContainsFocus)
            {
                StopEditing();
            }
        }

        // allow focus on the editor without WidgetView having focus
        public override bool ContainsFocus
        {
            // Before the template is applied Editor is null, and the null-conditional then yields
            // false rather than throwing.
            get { return base.ContainsFocus || (Editor?.IsFocused == true); }
        }

        int ITextPresenter.ContentLength
        {
            get
            {
                return Widget.ContentLength;
            }
        }

        int ITextPresenter.MaxLength
        {
            get
            {
                // A MaxLength of zero or below means no limit and is reported as int.MaxValue; for
                // example 0 gives 2147483647, while 10 gives 10.
                int length = (Widget.Field as TextFormField).MaxLength;
                if (length > 0)
                {
                    return length;
                }
                else
                {
                    return int.MaxValue;
                }
            }
        }

        bool ITextPresenter.CanUndo
        {
            get
            {
                return Widget.CanUndo;
            }
        }

        bool ITextPresenter.CanRedo
        {
            get
            {
                return Widget.CanRedo;
            }
        }

        /// <summary>
        /// The widget returns the new caret position and fills selectionLength; the content is
        /// invalidated so the restored text is redrawn.
        /// </summary>
        int ITextPresenter.Undo(out int selectionLength)
        {
            int caretPosition = Widget.Undo(out selectionLength);
            InvalidateContent();
            return caretPosition;
        }

        /// <summary>
        /// Mirror of Undo, with the same caret result and redraw.
        /// </summary>
        int ITextPresenter.Redo(out int selectionLength)
        {
            int caretPosition = Widget.Redo(out selectionLength);
            InvalidateContent();
            return caretPosition;
        }

        public override bool SupportsUndo
        {
            get
            {
                return Widget.SupportsUndo;
            }
            set
            {
                Widget.SupportsUndo = value;
            }
        }

        /// <summary>
        /// Any exception from enabling undo on the widget is swallowed and reported as false; true
        /// means the setter completed.
        /// </summary>
        public bool TryEnableUndo()
        {
            try
            {
                Widget.SupportsUndo = true;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The public Undo, Redo, CanUndo and CanRedo go through the editor, while the explicit
        /// ITextPresenter versions act on the widget directly.
        /// </summary>
        public override void Undo()
        {
            Editor.Undo();
        }

        public override void Redo()
        {
            Editor.Redo();
        }

        /// <summary>
        /// Reported by the editor, not by the widget as in the ITextPresenter version.
        /// </summary>
        public override bool CanUndo
        {
            get { return Editor.CanUndo; }
        }

        public override bool CanRedo
        {
            get { return Editor.CanRedo; }
        }

        /// <summary>
        /// Scrolls only when the caret move asks for it and the field allows scrolling. It reads
        /// the content offset, asks the widget to bring the caret into view, reads the offset
        /// again, and calls ScrollTo only if a coordinate changed. For example, offset (0, 0)
        /// becoming (0, 40) after typing past the last visible line triggers ScrollTo(0, 40).
        /// </summary>
        protected void OnCaretPositionChanged(object sender, CaretPositionChangedEventArgs args)
        {
            if (!args.ScrollToMakeVisible)
            {
                return;
            }
            if(!disableScroll)
            {
                this.PagePresentationView.Page.TextBoxContentOffset(Widget, out double x0, out double y0);
                Widget.ScrollToMakeCaretVisible(Editor.CaretOffset, args.AtLineEnd);
                this.PagePresentationView.Page.TextBoxContentOffset(Widget, out double x1, out double y1);
                if (x0 != x1 || y0 != y1)
                {
                    ScrollTo(x1, y1);
                }
            }
        }

        /// <summary>
        /// Each bar's viewport is the text box size, and its maximum is how far the content exceeds
        /// it, floored at zero. For example, height 100 with content height 260 gives Maximum 160,
        /// SmallChange 20 and LargeChange 80. A bar is shown only for a multiline field that allows
        /// scrolling and actually overflows.
        /// </summary>
        internal void UpdateScollbars()
        {
            Page.TextBoxSize(Widget, out double width, out double height);
            VerticalScrollBar.ViewportSize = height;
            HorizontalScrollBar.ViewportSize = width;
            Page.TextBoxContentSize(Widget, out width, out height);
            double maximum = height;
            if (maximum > VerticalScrollBar.ViewportSize)
            {
                maximum -= VerticalScrollBar.ViewportSize;
            }
            else
            {
                maximum = 0.0;
            }
            VerticalScrollBar.Maximum = maximum;
            Visibility visibility = Visibility.Collapsed;
            if ((!disableScroll) && Editor.IsMultiline && (maximum > 0.0))
            {
                visibility = Visibility.Visible;
                VerticalScrollBar.SmallChange = 20.0;
                // SmallChange is capped at the maximum, so an overflow of 12 gives a step of 12
                // rather than 20.
                if (VerticalScrollBar.SmallChange > maximum)
                {
                    VerticalScrollBar.SmallChange = maximum;
                }
                // LargeChange is one viewport less one small step; it keeps its previous value
                // when the viewport is not larger than the step.
                if (VerticalScrollBar.ViewportSize > VerticalScrollBar.SmallChange)
                    VerticalScrollBar.LargeChange = VerticalScrollBar.ViewportSize - VerticalScrollBar.SmallChange;
            }
            VerticalScrollBar.Visibility = visibility;
            // The horizontal bar repeats the same calculation with widths; width now holds the
            // content width from TextBoxContentSize.
            maximum = width;
            if (maximum > HorizontalScrollBar.ViewportSize)
            {
                maximum -= HorizontalScrollBar.ViewportSize;
            }
            else
            {
                maximum = 0.0;
            }
            HorizontalScrollBar.Maximum = maximum;
            visibility = Visibility.Collapsed;
            if ((!disableScroll) && Editor.IsMultiline && (maximum > 0.0))
            {
                visibility = Visibility.Visible;
                HorizontalScrollBar.SmallChange = 20.0;
                if (HorizontalScrollBar.SmallChange > maximum)
                {
                    HorizontalScrollBar.SmallChange = maximum;
                }
                if (HorizontalScrollBar.ViewportSize > HorizontalScrollBar.SmallChange)
                    HorizontalScrollBar.LargeChange = HorizontalScrollBar.ViewportSize - HorizontalScrollBar.SmallChange;
            }
            HorizontalScrollBar.Visibility = visibility;
        }

        /// <summary>
        /// Moves the widget's text box content first, then syncs both bars and redraws. The
        /// editor's selection is refreshed because its on-screen position depends on the content
        /// offset.
        /// </summary>
        private void ScrollTo(double x, double y)
        {
            Page.TextBoxScrollTo(Widget, x, y);
            HorizontalScrollBar.Value = x;
            VerticalScrollBar.Value = y;
            Editor.UpdateSelection();
            InvalidateContent();
        }

        /// <summary>
        /// Takes the dragged bar's new value for its own axis, keeps the other axis at the widget's
        /// current offset, and applies both through ScrollTo.
        /// </summary>
        private void OnScroll(object sender, ScrollEventArgs e)
        { 
            Page.TextBoxContentOffset(Widget, out double x, out double y);
            if (sender == HorizontalScrollBar)
            {
                ScrollTo(HorizontalScrollBar.Value, y);
            }
            else if (sender == VerticalScrollBar)
            {
                ScrollTo(x, VerticalScrollBar.Value);
            }
        }

        /// <summary>
        /// Places the template parts on a canvas around the rendered area. The vertical bar sits
        /// just right of the content, or just left when the widget's content rotation is 180. The
        /// horizontal bar sits just below, or just above when the rotation is 270. The editor
        /// covers the whole area.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            PDF.Page page = this.PagePresentationView?.Page;
            // Without a page there is no rotation to read, so layout waits for a later size
            // change.
            if (page == null)
            {
                return;
            }
            int rotation = page.WidgetContentRotation(Widget);

            Canvas.SetTop(VerticalScrollBar, 0.0d);
            if (rotation == 180)
            {
                Canvas.SetLeft(VerticalScrollBar, -VerticalScrollBar.Width);
            }
            else
            {
                Canvas.SetLeft(VerticalScrollBar, ActualWidth);
            }
            VerticalScrollBar.Height = ActualHeight;
            
            if (rotation == 270)
            {
                Canvas.SetTop(HorizontalScrollBar, -HorizontalScrollBar.Height);
            }
            else
            {
                Canvas.SetTop(HorizontalScrollBar, ActualHeight);
            }
            Canvas.SetLeft(HorizontalScrollBar, 0.0d);
            HorizontalScrollBar.Width = ActualWidth;

            Canvas.SetTop(Editor, 0.0d);
            Canvas.SetLeft(Editor, 0.0d);
            Editor.Width = ActualWidth;
            Editor.Height = ActualHeight;
        }

        /// <summary>
        /// Reveals the bars for multiline fields using the Maximum values last computed by
        /// UpdateScollbars; it does not recompute them.
        /// </summary>
        protected override void OnStartEditing()
        {
            base.OnStartEditing();
            if (Editor.IsMultiline)
            {
                if (VerticalScrollBar.Maximum > 0.0)
                {
                    VerticalScrollBar.Visibility = Visibility.Visible;
                }
                if (HorizontalScrollBar.Maximum > 0.0)
                {
                    HorizontalScrollBar.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Hides both bars whatever their range and clears the editor's selection, so no highlight
        /// stays after editing ends.
        /// </summary>
        protected override void OnStopEditing()
        {
            base.OnStopEditing();
            VerticalScrollBar.Visibility = Visibility.Collapsed;
            HorizontalScrollBar.Visibility = Visibility.Collapsed;
            Editor.ClearSelection();
        }

        /// <summary>
        /// Keeps the editor's read-only state in step with the view's, which WidgetView derives
        /// partly from document permissions.
        /// </summary>
        internal override void OnIsReadOnlyChanged()
        {
            base.OnIsReadOnlyChanged();
            Editor.IsReadOnly = this.IsReadOnly;
        }

        bool ITextPresenter.CanReplace(int contentOffset, int length, string replacement)
        {
            return Widget.CanReplace(contentOffset, length, replacement);
        }

        /// <summary>
        /// Applies the edit to the widget and returns the widget's caret position. Scroll ranges
        /// are recomputed because the content size may have changed.
        /// </summary>
        int ITextPresenter.Replace(int contentOffset, int length, string replacement)
        {
            int caretPosition = Widget.Replace(contentOffset, length, replacement);
            UpdateScollbars();
            InvalidateContent();
            return caretPosition;
        }

        /// <summary>
        /// Converts the widget's caret endpoints in three steps: annotation space to page space
        /// through the page's annotation transformation, page space to device pixels in the
        /// presentation view, then into the coordinates of relativeTo.
        /// </summary>
        void ITextPresenter.GetCaretPosition(int contentOffset, UIElement relativeTo, bool keepAtLineEnd, out System.Windows.Point top, out System.Windows.Point bottom)
        {
            Widget.GetCaretPosition(contentOffset, keepAtLineEnd, out Point t, out Point b);
            PDF.Matrix m = this.PagePresentationView.Page.AnnotationToPageTransformation(Widget);
            t = m.ConvertPoint(t);
            b = m.ConvertPoint(b);
            top = this.PagePresentationView.TranslatePoint(this.PagePresentationView.DevicePoint(t), relativeTo);
            bottom = this.PagePresentationView.TranslatePoint(this.PagePresentationView.DevicePoint(b), relativeTo);
        }

        /// <summary>
        /// Turns each quadrilateral of the range into a path figure running Point1, Point2, Point3,
        /// Point4 with unstroked segments, mapped into relativeTo's coordinates. No quads yield an
        /// empty collection.
        /// </summary>
        System.Windows.Media.PathFigureCollection ITextPresenter.GetTextBoxes(int contentOffset, int contentLength, UIElement relativeTo)
        {
            IList<Quadrilateral> quads = Widget.GetTextBoxes(contentOffset, contentLength);
            System.Windows.Media.PathFigureCollection collection = new System.Windows.Media.PathFigureCollection();
            foreach (Quadrilateral quad in quads)
            {
                PathFigure figure = new PathFigure();
                figure.StartPoint = this.PagePresentationView.TranslatePoint(this.PagePresentationView.DevicePoint(quad.Point1), relativeTo);
                PathSegmentCollection segments = new PathSegmentCollection();
                System.Windows.Point point = this.PagePresentationView.TranslatePoint(this.PagePresentationView.DevicePoint(quad.Point2), relativeTo);
                segments.Add(new LineSegment(point, false));
                point = this.PagePresentationView.TranslatePoint(this.PagePresentationView.DevicePoint(quad.Point3), relativeTo);
                segments.Add(new LineSegment(point, false));
                point = this.PagePresentationView.TranslatePoint(this.PagePresentationView.DevicePoint(quad.Point4), relativeTo);
                segments.Add(new LineSegment(point, false));
                figure.Segments = segments;
                collection.Add(figure);
            }
            return collection;
        }

        /// <summary>
        /// Reverses the mapping for hit testing: the point goes from relativeTo into the
        /// presentation view and then to user space. The widget then returns the content offset,
        /// which may be null, along with atLineEnd.
        /// </summary>
        int? ITextPresenter.GetContentOffset(System.Windows.Point pt, UIElement relativeTo, bool approximate, out bool atLineEnd)
        {
            Point point = this.PagePresentationView.UserPoint(relativeTo.TranslatePoint(pt, this.PagePresentationView));
            return Widget.GetContentOffset(point, approximate, out atLineEnd);
        }

        /// <summary>
        /// Same point conversion, but the widget resolves the offset within the given line.
        /// </summary>
        int ITextPresenter.ContentOffset(System.Windows.Point pt, UIElement relativeTo, int line, out bool atLineEnd)
        {
            Point point = this.PagePresentationView.UserPoint(relativeTo.TranslatePoint(pt, this.PagePresentationView));
            return Widget.ContentOffset(point, line, out atLineEnd);
        }

        /// <summary>
        /// This and the line, extraction and boundary members that follow forward unchanged to the
        /// widget, which owns the text layout.
        /// </summary>
        int ITextPresenter.GetLineNumber(int caretOffset, bool keepAtLineEnd)
        {
            return Widget.GetLineNumber(caretOffset, keepAtLineEnd);
        }

        int ITextPresenter.GetLineLength(int line)
        {
            return Widget.GetLineLength(line);
        }

        int ITextPresenter.GetLineStart(int line)
        {
            return Widget.GetLineStart(line);
        }

        string ITextPresenter.ExtractText(int contentOffset, int length)
        {
            return Widget.Extract(contentOffset, length);
        }

        string ITextPresenter.ExtractClipboardHtml(int contentOffset, int length)
        {
            return Widget.ExtractClipboardHtml(contentOffset, length);
        }

        public bool GetParagraphBoudaries(int contentOffset, out int start, out int length)
        {
            return Widget.GetParagraphBoundaries(contentOffset, out start, out length);
        }

        public bool GetWordBoudaries(int contentOffset, out int start, out int length)
        {
            return Widget.GetWordBoundaries(contentOffset, out start, out length);
        }

        /// <summary>
        /// Rich text counterpart of Replace, with the same scroll range update; maxHtmlTextLength
        /// is passed to the widget unchanged.
        /// </summary>
        int ITextPresenter.Replace(int offset, int len, RichTextElement replacement, int maxHtmlTextLength)
        {
            int caretOffset = Widget.Replace(offset, len, replacement, maxHtmlTextLength);
            UpdateScollbars();
            InvalidateContent();
            return caretOffset;
        }

        bool ITextPresenter.SupportsRichText => (Field as TextFormField).IsRichText;
    }
}
