using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PDF;

namespace PDF.Controls.Annotations
{
    // The FreeText annotation editor.
    public class FreeTextEditor : MarkupAnnotationView, ITextPresenter
    {
        // Whether the next rectangle adjustment starts from the annotation's corner
        private bool ForceAdjustRect = true;

        public FreeTextEditor()
        {
            // FreeTextEditor template is located in Generic.Xaml
            DefaultStyleKey = typeof(FreeTextEditor);
            // FreeTextEditor doesn't need to receive focus
            // Otherwise it would steal the focus from the text editor, when getting focus
            IsTabStop = false;
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);
        }
    
        // Occurs when the style of selected text changes
        public event EventHandler StyleChange;
    
        // The embedded text editor
        public TextEditorBase Editor {get; private set;}

        /// <summary>
        /// Runs each time the template is reapplied, so the handlers below are attached again to
        /// whatever editor the new template supplies.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        
            // Get the embedded editor
            Editor = GetTemplateChild("Editor") as TextEditorBase;
            // Keeps the editor inside the annotation's inset; the AnnotationInset setter repeats
            // this so later changes reach an editor that already exists.
            Editor.Margin = new Thickness(AnnotationInset);
            // A locked annotation is read-only as well, even when IsReadOnly itself is false.
            Editor.IsReadOnly = IsReadOnly || IsLocked;
        
            // Initialize the editor
            Editor.GotFocus += OnEditorGotFocus;
            Editor.LostFocus += OnEditorLostFocus;
            Editor.Loaded += OnEditorLoaded;
            // React to caret position changes
            Editor.CaretPositionChanged += OnCaretPositionChanged;
            Editor.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleBold, OnToggleBold));
            Editor.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleItalic, OnToggleItalic));
        }

        // The space between the control and the editor
        public override double AnnotationInset
        {
            get
            {
                return base.AnnotationInset;
            }
            set
            {
                base.AnnotationInset = value;
                // The inset can be set before the template is applied, when Editor is still null;
                // OnApplyTemplate then applies the stored value.
                if (Editor != null)
                {
                    Editor.Margin = new Thickness(value);
                }
            }
        }
    
        // The annotation has lost focus
        private void OnEditorLostFocus(object sender, RoutedEventArgs e)
        {
            // Focus was lost by something that is not an editor's part
            if (!ContainsFocus)
            {
                // Shouldn't edit
                StopEditing();
            }
        }

        // Returns true if the annotation or the editor contains focus
        public override bool ContainsFocus
        {
            get
            {
                // Focus inside the embedded editor counts as focus on the annotation, so moving
                // focus between this control and its editor does not stop editing.
                return base.ContainsFocus || (Editor?.IsFocused ?? false);
            }
        }

        // Whether the bounding of the annotation can be changed by editing
        public bool IsAutoResizingEnabled
        {
            get;
            set;
        }

        // Occurs when the editor has loaded
        private void OnEditorLoaded(object sender, RoutedEventArgs e)
        {
            // When the annotation was focused before its editor existed, focus is passed to the
            // editor once it has loaded, because IsTabStop is false on this control.
            if (IsFocused)
            {
                Editor.Focus();
            }
        }
        #region Delegation
        
        // Gets the annotation
        private FreeTextAnnotation FreeTextAnnotation
        {
            get
            {
                return Annotation as FreeTextAnnotation;
            }
        }

        // Gets or sets the intent of the free text
        public string Intent
        {
            get
            {
                return FreeTextAnnotation.Intent;
            }
            set
            {
                FreeTextAnnotation.Intent = value;
            }
        }

        // Gets or sets whether the free text is a typewriter
        public bool TypeWriter
        {
            get
            {
                // Typewriter mode depends only on the intent string; any other intent, including
                // null, reads as false.
                return Intent == "FreeTextTypeWriter";
            }
            set
            {
                if (value)
                {
                    Intent = "FreeTextTypeWriter";
                }
                else if (Intent == "FreeTextTypeWriter")
                {
                    // Clearing typewriter mode removes the typewriter intent; any other intent
                    // that was set before is kept.
                    Intent = null;
                }
            }
        }

        // Sets a new text size to entire annotation
        public void SetDefaultTextSize(double textSize)
        {
            // Get the current text origin to compute the change
            PDF.Point textOrigin = Page.TextOrigin(FreeTextAnnotation);
            // Alter the style
            RichTextStyle style = FreeTextAnnotation.GetDefaultStyle();
            // The text origin was read before the style changed, so AdjustRect can shift the
            // rectangle by exactly how far the text moved.
            style.FontSize = textSize;
            FreeTextAnnotation.SetDefaultStyle(style);
            // Adjust the position of the annotation by changing the start of the text
            AdjustRect(textOrigin);
            // Align the annotation to the page
            FreeTextAnnotation.AlignInPage(Page, IsAutoResizingEnabled);
            // Relayout the editor to match the new size
            PagePresentationView.ArrangeAnnotationView(this);
            // Redisplay the line
            InvalidateContent();
            // Notify about the style change
            StyleChange?.Invoke(this, EventArgs.Empty);
        }

        // Sets a new font family to entire annotation
        public void SetDefaultFontFamily(string family)
        {
            // Same order as SetDefaultTextSize: read the origin, change the style, shift the
            // rectangle, then clamp it to the page and lay it out again.
            PDF.Point textOrigin = Page.TextOrigin(FreeTextAnnotation);
            RichTextStyle style = FreeTextAnnotation.GetDefaultStyle();
            style.FontFamily = family;
            FreeTextAnnotation.SetDefaultStyle(style);
            AdjustRect(textOrigin);
            FreeTextAnnotation.AlignInPage(Page, IsAutoResizingEnabled);
            PagePresentationView.ArrangeAnnotationView(this);
            InvalidateContent();
            StyleChange?.Invoke(this, EventArgs.Empty);
        }

        // The style of the selected text
        public RichTextStyle CurrentStyle
        {
            get
            {
                // Can be called when editor isn't loaded
                if (Editor == null)
                {
                    return null;
                }
                // Currents style can throw when the selection is broken. Since it is a property, it cannot be recovered from eventually.
                try
                {
                    // Returns null instead of throwing. Callers that dereference the result, such
                    // as the bold and italic toggles, rely on their own catch to handle that.
                    return FreeTextAnnotation.GetStyle(Editor.SelectionStart, Editor.SelectionLength);
                }
                catch (Exception)
                {
                    // The current style is broken
                    return null;
                }
            }
        }
        
        // Applies new style to the selected text
        public void ApplyStyle(RichTextStyle style)
        {
            // Get the current alignment to compute the change
            PDF.Point textOrigin = Page.TextOrigin(FreeTextAnnotation);
            // Alter the style
            FreeTextAnnotation.SetStyle(Editor.SelectionStart, Editor.SelectionLength, style);
            // Adjust the position
            AdjustRect(textOrigin);
            // Align the annotation to the page
            FreeTextAnnotation.AlignInPage(Page, IsAutoResizingEnabled);
            // Relayout the editor to match the new size
            PagePresentationView.ArrangeAnnotationView(this);
            // Redisplay the line
            Editor.UpdateSelection();
            // UpdateSelection runs after the layout has been rearranged, so the selection
            // highlight matches the new glyph positions.
            InvalidateContent();
            // Notify about the style change
            StyleChange?.Invoke(this, EventArgs.Empty);
        }

        // Applies a new style to the selection, recovering if the style can't be applied
        public bool TryApplyStyle(RichTextStyle style)
        {
            try
            {
                // Any failure while applying the style, including a null Editor, is reported as
                // false after Recover runs.
                ApplyStyle(style);
                return true;
            }
            catch (Exception)
            {
                Recover();
                return false;
            }
        }

        // Sets new default text color
        public void SetDefaultTextColor(Color color)
        {
            RichTextStyle style = FreeTextAnnotation.GetDefaultStyle();
            // Only the RGB channels are kept; the alpha channel of the colour is dropped.
            style.Color = new Rgb(color.R, color.G, color.B);
            // A colour change does not move the text, so no rectangle adjustment or relayout is
            // done here, unlike the size and font setters.
            FreeTextAnnotation.SetDefaultStyle(style);
            InvalidateContent();
            // Notify about the style change
            StyleChange?.Invoke(this, EventArgs.Empty);
        }

        // The size, font family and colour of the annotation's text (its default style); setting
        // one restyles the whole text as SetDefaultTextSize, SetDefaultFontFamily and
        // SetDefaultTextColor do
        public float AnnotationFontSize
        {
            get { return (float)FreeTextAnnotation.GetDefaultStyle().FontSize; }
            set { SetDefaultTextSize(value); }
        }

        public string AnnotationFontFamily
        {
            get { return FreeTextAnnotation.GetDefaultStyle().FontFamily; }
            set { SetDefaultFontFamily(value); }
        }

        public Color TextColor
        {
            get
            {
                PDF.Rgb color = FreeTextAnnotation.GetDefaultStyle().Color;
                return System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);
            }
            set { SetDefaultTextColor(value); }
        }

        // Gets or sets the horizontal text alignment
        public TextAlignment TextAlignment
        {
            get
            {
                // Any alignment value other than Right or Center reads as Left.
                switch (FreeTextAnnotation.GetDefaultStyle().TextAlign)
                {
                    case PDF.TextAlign.Right:
                        return TextAlignment.Right;
                    case PDF.TextAlign.Center:
                        return TextAlignment.Center;
                    default:
                        return TextAlignment.Left;
                }
            }
            set
            {
                // A fresh style with only TextAlign set is merged through UpdateDefaultStyle, so
                // the other default properties are left as they are.
                RichTextStyle style = new RichTextStyle();
                switch (value)
                {
                    case TextAlignment.Right:
                        style.TextAlign = PDF.TextAlign.Right;
                        break;
                    case TextAlignment.Center:
                        style.TextAlign = PDF.TextAlign.Center;
                        break;
                    default:
                        style.TextAlign = PDF.TextAlign.Left;
                        break;
                }
                FreeTextAnnotation.UpdateDefaultStuyle(style, true);
                Editor?.UpdateSelection();
                InvalidateContent();
                // Notify about the style change
                StyleChange?.Invoke(this, EventArgs.Empty);
            }
        }

        // The border color of the free text
        public Color BorderColor
        {
            get
            {
                PDF.Rgb color = FreeTextAnnotation.BorderColor;
                // The annotation stores RGB only, so the colour returned is always fully opaque.
                return System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);
            }
            set
            {
                FreeTextAnnotation.BorderColor = new PDF.Rgb(value.R, value.G, value.B);
                InvalidateContent();
            }
        }

        // The width of the border of the free text
        public override double BorderWidth
        {
            get
            {
                return base.BorderWidth;
            }
            set
            {
                // Get the current alignment to compute the change
                PDF.Point textOrigin = Page.TextOrigin(FreeTextAnnotation);
                // Alter the width
                base.BorderWidth = value;
                // Adjust the position
                AdjustRect(textOrigin);
                // Align the annotation to the page
                FreeTextAnnotation.AlignInPage(Page, IsAutoResizingEnabled);
                // Relayout the editor to match the new size
                PagePresentationView.ArrangeAnnotationView(this);
                // Refreshes the caret and selection so they are computed again after the
                // border change has moved the text.
                Editor?.UpdateSelection();
            }
        }
        #endregion

        // When the editor gets focus
        private void OnEditorGotFocus(object sender, RoutedEventArgs e)
        {
            // Editing starts before the editor is bound to this presenter, so the annotation is
            // already in editing state when the content is set.
            StartEditing();
            // Present the plain text from the free text annotation as content
            Editor.SetContent(this, this);
        }

        // Sets the content of the editor to text and preserves the current style
        public void SetContent(string text)
        {
            // Before the control has loaded there is no usable editor, so the text is replaced
            // directly in the annotation, with no caret or selection involved.
            if (!IsLoaded)
            {
                // Directly set the text
                Replace(0, ContentLength, text);
                return;
            }
            
            Editor.Focus();
            // Selects everything from 0 to ContentLength, so ReplaceSelection swaps the whole
            // content and keeps the style at the selection.
            if (!Editor.TryMoveCaret(0, false))
            {
                // The editor is probably broken
                return;
            }
            if (!Editor.TryMoveCaret(ContentLength, true))
            {
                // The editor is probably broken
                return;
            }
            Editor.ReplaceSelection(text);
        }

        // Provides plain text extraction to the TextEditorControl
        
        // The length of the plain text
        public int ContentLength
        {
            get
            {
                return FreeTextAnnotation.ContentLength;
            }
        }

        // Modifies the content of the editor
        private int Replace(int offset, int len, string replacement)
        {
            // The returned offset is where the caret goes after the replacement; the page
            // alignment and relayout come afterwards because the text may have changed size.
            int newOffset = FreeTextAnnotation.Replace(offset, len, replacement);
            FreeTextAnnotation.AlignInPage(Page, IsAutoResizingEnabled);
            PagePresentationView.ArrangeAnnotationView(this);
            InvalidateContent();
            return newOffset;
        }

        // Replaces a section of the plain text. Provides richtext.
        int ITextPresenter.Replace(int offset, int len, RichTextElement replacement, int maxHtmlTextLength)
        {
            int newOffset = FreeTextAnnotation.Replace(offset, len, replacement, maxHtmlTextLength);
            FreeTextAnnotation.AlignInPage(Page, IsAutoResizingEnabled);
            PagePresentationView.ArrangeAnnotationView(this);
            InvalidateContent();
            return newOffset;
        }

        // Replaces a section of the plain text. Plain text replacement
        int ITextPresenter.Replace(int offset, int len, string replacement)
        {
            return Replace(offset, len, replacement);
        }

        // Returns whether TextEditorControl can replace a section of the plain text
        bool ITextPresenter.CanReplace(int contentOffset, int length, string replacement)
        {
            // Every replacement is accepted, and MaxLength is int.MaxValue, so the editor puts no
            // limit on content.
            return true;
        }

        // Gets the bounding quadrilateral of character at contentOffset and the bounding quadrilateral of the next character
        void ITextPresenter.GetCaretPosition(int contentOffset, UIElement relativeTo, bool dontMoveOnNextLine, out System.Windows.Point top, out System.Windows.Point bottom)
        {
            // Three conversions happen here: annotation space to page space, then page to device
            // pixels, then device pixels to the relativeTo element.
            PDF.Point pointTop, pointBottom;
            // 1. DocumentSpace -> UserSpace
            // Text layout is in a document space so convert the points to a user space
            FreeTextAnnotation.GetCaretPosition(contentOffset, dontMoveOnNextLine, out pointTop, out pointBottom);
            // 2. UserSpace -> DeviceSpace            
            // Get the transformation matrix
            // 1. Page -> User
            PDF.Matrix matrix = PagePresentationView.Page.AnnotationToPageTransformation(FreeTextAnnotation);
            // Transform coordinates
            pointTop = matrix.ConvertPoint(pointTop);
            pointBottom = matrix.ConvertPoint(pointBottom);

            // Map the point to a device coordinate
            System.Windows.Point devicePointTop = PagePresentationView.DevicePoint(pointTop);
            System.Windows.Point devicePointBottom = PagePresentationView.DevicePoint(pointBottom);
            // 3. Device Space -> Target Space
            // Translate the coordinate
            top = PagePresentationView.TranslatePoint(devicePointTop, relativeTo);
            bottom = PagePresentationView.TranslatePoint(devicePointBottom, relativeTo);
        }
        
        // Gets the bounding paths of a section of the plain text
        PathFigureCollection ITextPresenter.GetTextBoxes(int contentOffset, int contentLength, UIElement relativeTo)
        {
            // TextBoxes return document space
            IList<Quadrilateral> textBoxes = FreeTextAnnotation.GetTextBoxes(contentOffset, contentLength);
            // Create a geometry from the bounding boxes
            var geometry = new PathFigureCollection();
            // Each quad is turned into a figure through points 1 to 4, with unstroked segments.
            // Fill comes from the figure's default IsClosed/IsFilled settings.
            foreach (Quadrilateral quad in textBoxes)
            {
                // Create geometry for a box
                var pq = new PathFigure();
                // The start point is in the user space
                pq.StartPoint = PagePresentationView.TranslatePoint(PagePresentationView.DevicePoint(quad.Point1), relativeTo);
                // Create a path to the next point
                var ctx = new PathSegmentCollection();
                System.Windows.Point pointStart = PagePresentationView.TranslatePoint(PagePresentationView.DevicePoint(quad.Point2), relativeTo);
                ctx.Add(new LineSegment(pointStart, false));
                // Create a path to the next point
                System.Windows.Point pointEnd = PagePresentationView.TranslatePoint(PagePresentationView.DevicePoint(quad.Point3), relativeTo);
                ctx.Add(new LineSegment(pointEnd, false));
                // Create a path back to the start point
                System.Windows.Point pointLeft = PagePresentationView.TranslatePoint(PagePresentationView.DevicePoint(quad.Point4), relativeTo);
                ctx.Add(new LineSegment(pointLeft, false));
                pq.Segments = ctx;
                geometry.Add(pq);
            }
            return geometry;
        }
    
        // Gets the content offset of a point relative to a visual element
        int? ITextPresenter.GetContentOffset(System.Windows.Point pt, UIElement relativeTo, bool approximate, out bool atLineEnd)
        {
            // TargetSpace -> UserSpace
            PDF.Point pagePt = PagePresentationView.UserPoint(relativeTo.TranslatePoint(pt, PagePresentationView));
            // The point is first brought into view coordinates and then into page user space,
            // which is the opposite path to GetCaretPosition.
            return FreeTextAnnotation.GetContentOffset(pagePt, approximate, out atLineEnd);
        }

        // Gets the approximate content offset for the local point
        int ITextPresenter.ContentOffset(System.Windows.Point pt, UIElement relativeTo, int line, out bool atLineEnd)
        {
            // TargetSpace -> UserSpace
            PDF.Point pagePt = PagePresentationView.UserPoint(relativeTo.TranslatePoint(pt, PagePresentationView));
            return FreeTextAnnotation.ContentOffset(pagePt, line, out atLineEnd);
        }

        // Gets the line number for offset
        int ITextPresenter.GetLineNumber(int caretOffset, bool leaveCaretAtLineEnd)
        {   
            return FreeTextAnnotation.GetLineNumber(caretOffset, leaveCaretAtLineEnd);
        }

        // Gets the line length
        int ITextPresenter.GetLineLength(int line)
        {
            return FreeTextAnnotation.GetLineLength(line);
        }

        // Gets the line start
        int ITextPresenter.GetLineStart(int line)
        {
            return FreeTextAnnotation.GetLineStart(line);
        }
        
        // Extracts normalized text from the content
        public string ExtractText(int contentOffset, int length)
        {
            return FreeTextAnnotation.Extract(contentOffset, length);
        }

        // The maximum length of the content
        public int MaxLength
        {
            get
            {
                return int.MaxValue;
            }
        }

        // Whether the annotation can be deleted when it's empty
        public bool DeleteEmptyAnnotation
        {
            get;
            set;
        }

        // Stops editing the activated annotation
        protected override void OnStopEditing()
        {
            // Clear the selection
            Editor.ClearSelection();
            // Delete the annotation if required
            if (DeleteEmptyAnnotation)
            {
                // The annotation is deleted only when it is the one currently being edited and is
                // empty when editing stops. Cut and Delete turn this off first.
                if (PagePresentationView.EditedAnnotationView == this)
                {
                    if (FreeTextAnnotation.ContentLength == 0)
                    {
                        // Remove the annotation
                        PagePresentationView.DeleteAnnotation(this);
                        // Returns without calling base.OnStopEditing, because the view is being
                        // removed.
                        return;
                    }
                }
            }
            // Default setting
            base.OnStopEditing();  
        }

        // Cuts selected text
        protected override void OnCut(object sender, ExecutedRoutedEventArgs e)
        {
            // An annotation that the user empties on purpose by cut or delete is kept and not
            // deleted when editing stops.
            DeleteEmptyAnnotation = false;
            base.OnCut(sender, e);
        }

        // Deletes the selected text
        protected override void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteEmptyAnnotation = false;
            base.OnDelete(sender, e);
        }

        // When the read-only state of the annotation changes
        internal override void OnIsReadOnlyChanged()
        {
            base.OnIsReadOnlyChanged();
            if (Editor != null)
            {
                Editor.IsReadOnly = IsReadOnly || IsLocked;
            }
        }

        // Changes style when requested for Ctrl + b action
        private void OnToggleBold(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RichTextStyle style = new RichTextStyle();
                var currentStyle = CurrentStyle;
                // Weights above 400 count as bold. Toggling sets 400 or 700, so a weight such as
                // 500 toggles to 400.
                if (currentStyle.FontWeight > 400)
                {
                    // If CurrentStyle returned null, reading it throws, and the catch block
                    // recovers.
                    style.FontWeight = 400;
                }
                else
                {
                    style.FontWeight = 700;
                }
                ApplyStyle(style);
            }
            catch (Exception)
            {
                Recover();
            }
        }
    
        // Changes style when requested for Ctrl + i action
        private void OnToggleItalic(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RichTextStyle style = new RichTextStyle();
                var currentStyle = CurrentStyle;
                // Any font style other than Normal, such as oblique, toggles to Normal.
                if (currentStyle.FontStyle == PDF.FontStyle.Normal)
                {
                    style.FontStyle = PDF.FontStyle.Italic;
                }
                else
                {
                    style.FontStyle = PDF.FontStyle.Normal;
                }
                ApplyStyle(style);
            }
            catch (Exception)
            {
                Recover();
            }
        }

        // The mouse button is pressed
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Marked handled so the click stays with the text box and is not also treated as a
            // click on the page beneath it.
            e.Handled = true;
        }

        bool ITextPresenter.GetParagraphBoudaries(int contentOffset, out int start, out int legth)
        {
            return FreeTextAnnotation.GetParagraphBoundaries(contentOffset, out start, out legth);
        }

        bool ITextPresenter.GetWordBoudaries(int contentOffset, out int start, out int legth)
        {
            return FreeTextAnnotation.GetWordBoundaries(contentOffset, out start, out legth);
        }

        string ITextPresenter.ExtractText(int contentOffset, int length)
        {
            return FreeTextAnnotation.Extract(contentOffset, length);
        }

        // Extracts a html text from a range
        string ITextPresenter.ExtractClipboardHtml(int contentOffset, int length)
        {
            return FreeTextAnnotation.ExtractClipboardHtml(contentOffset, length);
        }
        
        // When the caret gets moved. Forward as style change event
        private void OnCaretPositionChanged(object sender, CaretPositionChangedEventArgs e)
        {
            StyleChange?.Invoke(this, EventArgs.Empty);
        }

        // Offsets the whole rectangle by text movement
        private void AdjustRect(PDF.Point previousTextOrigin)
        {
            // With auto-resizing off the rectangle is left alone, and text that moves simply
            // shifts inside it.
            if (!IsAutoResizingEnabled)
            {
                return;
            }
            PDF.Rect rect = Page.AnnotationRect(FreeTextAnnotation);
            // The first time a new annotation is adjusted, its top-left corner is used instead of
            // the earlier origin, so the rectangle snaps to where the text actually is.
            if (ForceAdjustRect && IsNewAnnotation)
            {
                // For newly created annotation the origin of the text can be different
                previousTextOrigin.x = rect.Left;
                previousTextOrigin.y = rect.Top;
                ForceAdjustRect = false;
            }
            PDF.Point newTextOrigin = Page.TextOrigin(FreeTextAnnotation);
            // The rectangle moves opposite to the text shift. For example, if the text origin
            // moves by (3, -2), the rectangle moves by (-3, 2) and the text stays in place on the
            // page.
            double dx = newTextOrigin.x - previousTextOrigin.x;
            double dy = newTextOrigin.y - previousTextOrigin.y;
            if (dx == 0 && dy == 0)
            {
                return;
            }
            Page.SetAnnotationRect(FreeTextAnnotation, new PDF.Rect(new PDF.Point(rect.Left - dx, rect.Top - dy), new PDF.Point(rect.Right - dx, rect.Bottom - dy)));
        }               

        // During full page loading, the properties, such as selection sizes, cannot be adjusted properly
        // because the page coordinates are undefined at the very first arrange pass.
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Posted to the dispatcher so the selection is updated after this arrange pass has
            // finished and page coordinates are set; doing it inside the arrange pass would use
            // undefined positions.
            Dispatcher.BeginInvoke(() =>
            {
                Editor.TryUpdateSelection();
            });
            return base.ArrangeOverride(arrangeBounds);
        }
        #region Undo/Redo
        
        // Always true on a rich text
        bool ITextPresenter.SupportsRichText
        {
            get
            {
                return true;
            }
        }

        // Returns whether the annotation can undo an action
        bool ITextPresenter.CanUndo
        {
            get
            {
                return FreeTextAnnotation.CanUndo;
            }
        }

        // Returns whether the annotation can redo an action
        bool ITextPresenter.CanRedo
        {
            get
            {
                return FreeTextAnnotation.CanRedo;
            }
        }
        
        // Undos an action. The new start of a selection is passed in first and returns the offset of the caret.
        int ITextPresenter.Undo(out int selectionLength)
        {
            // The content is redrawn without a page alignment, so an undo does not resize or clamp
            // the rectangle.
            int offset = FreeTextAnnotation.Undo(out selectionLength);
            InvalidateContent();
            return offset;
        }

        // Redos an action. The new start of a selection is passed in first and returns the offset of the caret.
        int ITextPresenter.Redo(out int selectionLength)
        {
            int offset = FreeTextAnnotation.Redo(out selectionLength);
            InvalidateContent();
            return offset;
        }

        // Enables or disables supporting an undo
        public override bool SupportsUndo
        {
            get
            {
                return FreeTextAnnotation.SupportsUndo;
            }
            set
            {
                FreeTextAnnotation.SupportsUndo = value;
            }
        }

        // Enables support for an undo and returns false if the current style of the annotation doesn't allow the edit
        public bool TryEnableUndo()
        {
            try
            {
                // Enabling undo can throw when the annotation's current style does not allow it;
                // that is reported as false instead of passing the exception on.
                FreeTextAnnotation.SupportsUndo = true;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public override void Undo()
        {
            // Undo and redo go through the editor, so caret and selection are brought back along
            // with the text.
            Editor.Undo();
        }

        public override void Redo()
        {
            Editor.Redo();
        }

        // Returns whether Undo operation can be performed
        public override bool CanUndo
        {
            get
            {
                return Editor.CanUndo;
            }
        }

        // Returns whether Redo operation can be performed
        public override bool CanRedo
        {
            get
            {
                return Editor.CanRedo;
            }
        }
        #endregion
    }
}
