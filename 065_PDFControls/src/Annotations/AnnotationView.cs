/*
 * Shows one PDF annotation on a page view as a WPF control. It renders the annotation as a bitmap
 * into the template's Image and turns mouse, keyboard, stylus and touch input into a pressed
 * state, Click events, focus changes and arrow-key moves. The property setters write through to
 * the wrapped annotation and then call InvalidateContent. InvalidateContent rebuilds the bitmap
 * only while editing, clipped by GetViewport to the part visible in the enclosing PagesContainer.
 * The pressed state is shared by mouse capture, the Space key and manipulations, and the current
 * appearance mode is derived from it. The automation peer reports the runtime class name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    public class AnnotationView : AnnotationEditor
    {
        /// <summary>
        /// Backing field for Annotation. Assign through the property so that the enabled state and
        /// the automation id follow each change.
        /// </summary>
        private PDF.Annotation mAnnotation = null;
        /// <summary>
        /// Set when Space starts a keyboard press, so that the matching KeyUp, or any other key,
        /// knows to end it and release the capture.
        /// </summary>
        private bool IsSpaceKeyDown;
        /// <summary>
        /// Backing field for IsPressed; GetAppearanceMode reads it through that property.
        /// </summary>
        private bool mPressed;

        public event EventHandler IsReadOnlyChanged;
        public event EventHandler DragStarted;
        public event EventHandler DragStopped;
        public event EventHandler<DraggingEventArgs> Dragging;

        public virtual Size MinAnnotationSize { get; } = new Size(0.0, 0.0);

        #region constructor 

        public AnnotationView()
        {
            DefaultStyleKey = typeof(AnnotationView);
            Cursor = Cursors.Annotation;
            IsTabStop = true;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Returns default(ObjectId) when there is no annotation or its id is not reserved yet.
        /// UpdateAnbnotationId then treats the id as invalid and clears the automation id.
        /// </summary>
        public PDF.ObjectId AnnotationId
        {
            get
            {
                if (this.Annotation != null && this.Annotation.HasReservedId)
                    return this.Annotation.Id;
                else
                    return default(PDF.ObjectId);
            }
        }

        /// <summary>
        /// Falls back to InvalidObjectId while the control is not hosted in a page presentation
        /// view.
        /// </summary>
        public PDF.ObjectId PageId
        {
            get
            {
                if (this.PagePresentationView != null)
                    return this.PagePresentationView.Page.Id;
                else
                    return PDF.ObjectId.InvalidObjectId;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the annotation, so Annotation must already be set.
        /// Assigning the current value does nothing.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return this.Annotation.IsLocked;
            }
            set
            {
                if (this.Annotation.IsLocked == value) return;

                this.Annotation.IsLocked = value;
            }
        }

        public bool IsAnnotationReadOnly
        {
            get
            {
                return this.Annotation.IsReadOnly;
            }
            set
            {
                this.Annotation.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Returns early for the same reference, so a reassignment raises no side effects.
        /// OnAnnotationChanged runs before the automation id is refreshed, so overrides see the new
        /// annotation first.
        /// </summary>
        internal PDF.Annotation Annotation
        {
            get
            {
                return mAnnotation;
            }
            set
            {
                if (mAnnotation == value)
                    return;

                mAnnotation = value;
                OnAnnotationChanged();
                UpdateAnbnotationId();
            }
        }

        public virtual double AnnotationInset { get; set; }

        /// <summary>
        /// Size of the annotation rectangle in page view coordinates; it needs a hosting
        /// PagePresentationView.
        /// </summary>
        public Size AnnotationSize
        {
            get
            {
                return this.PagePresentationView.GetAnnotationRect(this.Annotation).Size;
            }
        }

        public bool IsMarkedAsQuickSign
        {
            get
            {
                return Annotation.IsMaskedAsQuickSign;
            }
        }

        public void MarkAsQuickSign()
        {
            this.Annotation.MarkAsQuickSign();
        }

        internal virtual void OnIsReadOnlyChanged()
        {
            IsReadOnlyChanged?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void OnDragStarted()
        {
            DragStarted?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void OnDragStopped()
        {
            DragStopped?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void OnDragging(DraggingFlags draggingFlags, bool swappedHorizontally, bool swappedVertically)
        {
            Dragging?.Invoke(this, new DraggingEventArgs(draggingFlags, swappedHorizontally, swappedVertically));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new AnnotationViewAutomationPeer(this);
        }

        #endregion

        #region public border properties

        /// <summary>
        /// Rejects negative widths. After storing the value it re-renders and asks the page view to
        /// arrange this view again, so the control's bounds follow the new border.
        /// </summary>
        public virtual double BorderWidth
        {
            get
            {
                return this.Annotation.BorderWidth;
            }
            set
            {
                if (value < 0.0)
                    throw new ArgumentOutOfRangeException();

                this.Annotation.BorderWidth = value;
                InvalidateContent();
                this.PagePresentationView.ArrangeAnnotationView(this);
            }
        }

        public virtual PDF.AnnotationBorderStyle BorderStyle
        {
            get
            {
                return Annotation.BorderStyle;
            }
            set
            {
                Annotation.BorderStyle = value;
                InvalidateContent();
                this.PagePresentationView.ArrangeAnnotationView(this);
            }
        }

        /// <summary>
        /// Unlike BorderWidth and BorderStyle, this setter only re-renders and does not arrange the
        /// view again.
        /// </summary>
        public IReadOnlyList<double> BorderDashPattern
        {
            get
            {
                return Annotation.BorderDashPattern;
            }
            set
            {
                Annotation.BorderDashPattern = value;
                InvalidateContent();
            }
        }

        /// <summary>
        /// Any exception from the annotation's setter triggers Recover, which reloads the
        /// annotation and either deletes a new annotation or refocuses the document view, and the
        /// method returns false. On success it re-renders and returns true.
        /// </summary>
        public bool TrySetBorderDashPattern(IReadOnlyList<double> value)
        {
            try
            {
                Annotation.BorderDashPattern = value;
            }
            catch
            {
                Recover();
                return false;
            }
            
            InvalidateContent();
            return true;
        }

        #endregion

        #region internal pressed property

        /// <summary>
        /// Only the input handlers in this class can set it. A change re-renders only when the
        /// annotation has a down appearance, because otherwise the Down and Normal modes look
        /// alike.
        /// </summary>
        public bool IsPressed
        {
            get
            {
                return this.mPressed;
            }
            private set
            {
                if (this.mPressed == value) return;
                this.mPressed = value;

                if (Annotation.HasDownAppearance)
                    InvalidateContent();
            }
        }

        #endregion

        #region protected properties

        /// <summary>
        /// The template part named "Content", found in OnApplyTemplate. It stays null until the
        /// template is applied, and until then InvalidateContent does nothing.
        /// </summary>
        private Image Content { get; set; }

        /// <summary>
        /// Always reads true; assignments are ignored.
        /// </summary>
        internal bool ForceFragmentLoading { get { return true; } set { } }

        #endregion

        #region public classification properties

        /// <summary>
        /// Only markup annotations without the Locked flag can move, and text markup annotations
        /// are excluded even then. Example: a TextMarkupAnnotation with no flags set gives false.
        /// </summary>
        public virtual bool IsAnnotationMovable
        {
            get
            {
                if (!(Annotation is PDF.MarkupAnnotation)) return false;

                if ((Annotation.Flags & PDF.AnnotationFlags.Locked) == PDF.AnnotationFlags.Locked)
                    return false;

                if (Annotation is PDF.TextMarkupAnnotation) return false;

                return true;
            }
        }

        /// <summary>
        /// A resizable annotation must be movable, must not be a text, sound or file attachment
        /// annotation, and must not carry the NoZoom flag.
        /// </summary>
        public virtual bool IsAnnotationResizable
        {
            get
            {
                if (!IsAnnotationMovable) return false;

                if (Annotation is PDF.TextAnnotation) return false;

                if (Annotation is PDF.SoundAnnotation) return false;

                if (Annotation is PDF.FileAttachmentAnnotation) return false;

                return (Annotation.Flags & PDF.AnnotationFlags.NoZoom) == 0;
            }
        }

        /// <summary>
        /// Recover reads this to decide whether to delete the view or only refocus the document
        /// view.
        /// </summary>
        public bool IsNewAnnotation { get; internal set; }

        #endregion

        #region public color properties
        /// <summary>
        /// Converts between PDF.Rgb and a WPF color, with null mapping to null both ways. The alpha
        /// channel is dropped when setting, and FromRgb gives full alpha when reading.
        /// </summary>
        public System.Windows.Media.Color? Color
        {
            get
            {
                var c = Annotation.Color;
                if (c is null)
                    return null;

                return System.Windows.Media.Color.FromRgb(c.Value.R, c.Value.G, c.Value.B);
            }
            set
            {
                if (value is null)
                    Annotation.Color = null;
                else
                    Annotation.Color = new PDF.Rgb(value.Value.R, value.Value.G, value.Value.B);

                InvalidateContent();
            }
        }

        /// <summary>
        /// Maps to the annotation's stroke opacity as a byte. Setting the same value skips the
        /// re-render.
        /// </summary>
        public byte AnnotationOpacity
        {
            get
            {
                return Annotation.StrokeOpacity;
            }
            set
            {
                if (value == Annotation.StrokeOpacity)
                    return;

                Annotation.StrokeOpacity = value;
                InvalidateContent();
            }
        }
        #endregion

        #region public events

        public event EventHandler Click;

        #endregion [PUBLIC EVENTS]

        #region events

        /// <summary>
        /// Raises Click for every activation path: mouse up, Space or Enter, and stylus tap.
        /// ButtonWidget extends it to press the widget.
        /// </summary>
        internal virtual void OnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region protected methods

        /// <summary>
        /// While the control is focused, or when hidden annotations are shown, every point inside
        /// the control counts as a hit. Otherwise the point is converted to page user space, and
        /// the page is asked which annotation lies there within the view's tolerance. The hit is
        /// claimed only when that is this control's annotation, so stacked controls pass clicks
        /// through to the annotation the page reports.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            try
            {
                if (IsFocused || IsShowHiddenAnnotations)
                    return base.HitTestCore(hitTestParameters); //Capture all clicks to the annotation

                // Converts the point from this control's space into the page view's space by way
                // of screen coordinates.
                var screenPoint = this.PointToScreen(hitTestParameters.HitPoint);
                screenPoint = this.PagePresentationView.PointFromScreen(screenPoint);
                var userPoint = PagePresentationView.UserPoint(screenPoint);

                var page = this.Page;

                var annot = page.AnnotationAtPoint(userPoint.X, userPoint.Y, this.PagePresentationView.CalculateHitTolerance());

                if (annot?.Equals(Annotation) ?? false)
                    return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }
            catch (System.Exception )
            {
             
            }

            // Reached when the page reports another annotation or none, or when any step above
            // throws. The control then takes no hit.
            return null;
        }

        #endregion
        #region protected methods

        public override void OnApplyTemplate()
        {
            // Content may be null if the template has no Image named "Content"; the later uses all
            // check for that.
            Content = GetTemplateChild("Content") as Image;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Marks the event handled and focuses the control, unless a Ctrl+click toggled an
        /// annotation in the page view first. Only non-movable annotations capture the mouse and
        /// become pressed here. For movable ones, mouse up raises no Click unless another path
        /// pressed the view.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            if (!e.Handled)
            {
                e.Handled = true;

                if (!IsKeyboardFocusWithin)
                {
                    // Links activate on mouse down when Ctrl is pressed (Acrobat 9 behavior). Since annotation
                    // controls are stacked on top of each other and one control's association with an annotation
                    // may change at runtime, if a link was activated in one control and they subsequently swap
                    // annotations, both may end up being activated, which we do not want back. Therefore, try to
                    // activate the link, if any, and suppress the control activation if successful.
                    if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
                        if (this.PagePresentationView.ToggleAnnotation(Annotation)) return;
    
                    Focus();
                }

                if(!IsAnnotationMovable)
                {
                   // IsPressed is set only if the capture succeeded, because ending the press
                   // relies on the mouse up and lost-capture handlers that come with the capture.
                   CaptureMouse();
                   if (IsMouseCaptured)
                     IsPressed = true;
                }

                
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The value is copied first because ReleaseMouseCapture raises LostMouseCapture, which
            // sets IsPressed to false. Without the copy, Click would never fire.
            var _IsPressed = IsPressed;

            if (IsMouseCaptured)
                ReleaseMouseCapture();

            if (_IsPressed)
                OnClick();

            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// While captured with the left button held, the pressed state tracks whether the pointer
        /// is inside the control. Example: with ActualWidth 100, a pointer at X 120 unpresses the
        /// view, and a release there raises no Click.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (IsMouseCaptured && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
            {
                Point position = e.GetPosition(this);
                IsPressed = (position.X >= 0.0 && position.X <= ActualWidth &&
                             position.Y >= 0.0 && position.Y <= ActualHeight);

                e.Handled = true;
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            // Reacts only when this control, not a child, lost the capture.
            if (e.OriginalSource == this)
            {
                IsPressed = false;
            }
        }

        /// <summary>
        /// Priority is Down, then Rollover, then Normal, so a pressed control under the mouse still
        /// shows Down.
        /// </summary>
        public virtual PDF.Annotation.AppearanceMode GetAppearanceMode()
        {
            if (IsPressed)
                return PDF.Annotation.AppearanceMode.Down;

            if (IsMouseOver)
                return PDF.Annotation.AppearanceMode.Rollover;

            return PDF.Annotation.AppearanceMode.Normal;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // The rollover appearance depends on IsMouseOver, so the bitmap is rebuilt when the
            // pointer enters.
            InvalidateContent();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Rebuilds the bitmap to drop the rollover appearance when the pointer leaves.
            InvalidateContent();
            base.OnMouseLeave(e);


        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // OnRender is called only on dirty or new control instances, which helps
            // a lot with performance.

            drawingContext.DrawRectangle(Brushes.Transparent, null,
                                         new Rect(0, 0, ActualWidth, ActualHeight));

            if (Annotation != null)
            {
                double inset = AnnotationInset;

                //Draw the highlighted vertex only in form fields during SHIFT key and mouse down 
                if (IsEditing && (this.DragHandler is PolygonBoundingBoxEditor) && (this.DragHandler as PolygonBoundingBoxEditor).ShowInitialVertexRectangle)
                    (this.DragHandler as PolygonBoundingBoxEditor).DrawInitialVertexRectangle(drawingContext);

                // While editing, the border is drawn inset by AnnotationInset, unless the drag
                // handler is in Free resize mode. Example: RenderSize 100x50 with inset 4 gives
                // the rectangle (4,4,92,42). An inset larger than half a side makes the rectangle
                // empty, and no border is drawn.
                if (IsEditing && Border != null)
                {
                    if (DragHandler == null || DragHandler.ResizeMode != ResizeMode.Free)
                    {
                        Rect rect = new Rect(RenderSize);
                        rect.Inflate(-inset, -inset);

                        if (!rect.IsEmpty)
                            Border.Draw(drawingContext, IsFocused, rect);
                    }
                }
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // A new size changes the visible viewport, so the bitmap is rebuilt.
            InvalidateContent();
        }

        /// <summary>
        /// Unsubscribes from the page view found before the parent changes and subscribes to the
        /// one found after. This way the handler always follows whichever page view hosts the
        /// control.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            if (PagePresentationView != null)
                PagePresentationView.ViewportCtrl.ContentChange -= OnContentChange;

            base.OnVisualParentChanged(oldParent);

            if (PagePresentationView != null)
                PagePresentationView.ViewportCtrl.ContentChange += OnContentChange;
        }

        /// <summary>
        /// Outside editing, the bitmap is dropped once the viewport's content is valid. While
        /// editing, the rebuild is queued at Render priority rather than run inside the
        /// notification.
        /// </summary>
        private void OnContentChange(object sender, EventArgs e)
        {
            if (IsEditing == false)
            {
                if (PagePresentationView.ViewportCtrl.IsContentValid && Content != null)
                    Content.Source = null;

                return;
            }

            Dispatcher.BeginInvoke(new System.Action(() => InvalidateContent()), System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Intersects the container's visible area, expressed in page view coordinates, with the
        /// annotation rectangle. It returns false when there is no page, no container or no
        /// overlap. The edges are snapped outward with BmpFloor and BmpCeiling, and origin is the
        /// annotation's top-left relative to the snapped viewport.
        /// </summary>
        private bool GetViewport(out Rect viewport, out Point origin)
        {
            viewport = new Rect();
            origin = new Point();

            if (Page == null)
                return false;

            PagesContainer container = this.GetVisualParent<PagesContainer>();
            if (container == null)
                return false;

            viewport = new Rect(container.TranslatePoint(new Point(0.0, 0.0), PagePresentationView), container.RenderSize);

            Rect rect = PagePresentationView.GetAnnotationRect(Annotation);
            viewport.Intersect(rect);

            if (viewport.IsEmpty)
                return false;

            // The width is measured from the floored X, so the far edge stays covered. Example: X
            // 10.4 and width 20.2; if BmpFloor(10.4) gives 10, then right is 20.6 and the width
            // becomes BmpCeiling(20.6).
            double right = viewport.Width + viewport.X - DisplayUtils.BmpFloor(viewport.X);
            viewport.X = DisplayUtils.BmpFloor(viewport.X);
            viewport.Width = Math.Max(0.0, DisplayUtils.BmpCeiling(right));

            double bottom = viewport.Height + viewport.Y - DisplayUtils.BmpFloor(viewport.Y);
            viewport.Y = DisplayUtils.BmpFloor(viewport.Y);
            viewport.Height = Math.Max(0.0, DisplayUtils.BmpCeiling(bottom));

            // Example: annotation X 100 with viewport X 130 (30 units scrolled out) gives origin.X
            // of -30. InvalidateContent then places the bitmap 30 units plus the inset to the
            // right inside the control.
            origin = rect.TopLeft;
            origin.X -= viewport.X;
            origin.Y -= viewport.Y;
            return true;
        }

        #endregion
        #region public visiblity related properties and methods


        /// <summary>
        /// Annotations with the Hidden or NoView flag are never drawn. The Invisible flag hides
        /// only annotations whose exact type is the base PDF.Annotation, not its subclasses.
        /// </summary>
        public virtual bool IsAnnotationDrawable
        {
            get
            {
                if ((Annotation.Flags & (PDF.AnnotationFlags.Hidden
                             | PDF.AnnotationFlags.NoView)) != 0)
                    return false;

                if ((Annotation.Flags & PDF.AnnotationFlags.Invisible) != 0 &&
                            Annotation.GetType() == typeof(PDF.Annotation))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// False here, which keeps the precise hit test. Overrides that return true make
        /// HitTestCore claim every point in the control.
        /// </summary>
        public virtual bool IsShowHiddenAnnotations
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region public methods
      
        /// <summary>
        /// Clears the bitmap outside editing, or when nothing is visible or the annotation is not
        /// drawable. Otherwise it picks the background: Empty for movable annotations,
        /// ContentAndAnnotations for non-movable markup annotations, and Content for the rest. It
        /// then offsets the image by the inset minus origin and loads the bitmap for the viewport
        /// and current appearance mode. InvalidateVisual runs on every path except the non-editing
        /// return.
        /// </summary>
        public void InvalidateContent()
        {
            if (Content == null)
                return;

            if (!IsEditing)
            {
                Content.Source = null;
                return;
            }

            Rect viewport;
            Point origin;
            if (!GetViewport(out viewport, out origin) || !IsAnnotationDrawable)
            {
                Content.Source = null;
            }
            else
            {
                PagePresentationView.AnnotationBackground background = PagePresentationView.AnnotationBackground.Empty;

                if (IsAnnotationMovable == false)
                {
                    if (Annotation is PDF.MarkupAnnotation)
                        background = PagePresentationView.AnnotationBackground.ContentAndAnnotations;
                    else
                        background = PagePresentationView.AnnotationBackground.Content;
                }

                Canvas.SetLeft(Content, AnnotationInset - origin.X);
                Canvas.SetTop(Content, AnnotationInset - origin.Y);
                Content.Source = PagePresentationView.LoadAnnotationBitmap(Annotation, viewport, GetAppearanceMode(), background);
            }
            InvalidateVisual();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Reloads the annotation from its page. A new annotation is then removed through the page
        /// view; an existing one returns focus to the enclosing DocumentView.
        /// </summary>
        public void Recover()
        {
            Annotation.Reload(this.Page);

            if (IsNewAnnotation)
                this.PagePresentationView.DeleteAnnotation(this);
            else
                this.GetVisualParent<DocumentView>().Focus();
        }

        protected override void OnStartEditing()
        {
            // The bitmap is rebuilt only if focus is within this control.
            if (!ContainsFocus) return;

            InvalidateContent();
        }

        protected override void OnStopEditing()
        {
            if (Document != null)
            {
                // A read-only view discards unsaved changes to an annotation that already has a
                // reserved id by reloading it, before clearing document focus.
                if (IsReadOnly && Annotation.IsModified && Annotation.HasReservedId)
                    Annotation.Reload(Page);

                Document.ClearFocus();
            }

            InvalidateVisual();
            UpdateAnbnotationId();
        }

        public virtual string AnnotationContents
        {
            get
            {
                return Annotation.Contents;
            }
            set
            {
                Annotation.Contents = value;
            }
        }

        public Type AnnotationType
        {
            get
            {
                return Annotation.GetType();
            }
        }

        /// <summary>
        /// Returns the "Private" dictionary of the named product's piece info. It returns null when
        /// there is none or when loading throws.
        /// </summary>
        public PDF.Dictionary LoadPieceInfo(string productName)
        {
            try
            {
                var pieceInfo = Annotation.LoadPieceInfo(productName);

                if (pieceInfo == null)
                    return null;

                return pieceInfo.GetDictionaryValue("Private");
            }
            catch (Exception) { return null; }
        }
        #endregion

        #region Virtual methods
        internal virtual void OnAnnotationChanged()
        {
            // A control without an annotation is disabled, so it takes no input.
            IsEnabled = (Annotation != null);
        }

        /// <summary>
        /// Space starts a keyboard press with mouse capture, much like mouse down. Enter clicks
        /// immediately when AcceptsReturn is set on the control. Any other key cancels a Space
        /// press, and arrow keys move a movable annotation.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Key == Key.Space)
            {
                // The Space press is blocked only when Alt is held without Ctrl. Alt+Ctrl+Space
                // and plain Space both pass.
                if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt)
                    if (!IsMouseCaptured)
                        if (e.OriginalSource == this)
                        {
                            IsSpaceKeyDown = true;
                            IsPressed = true;
                            CaptureMouse();
                            e.Handled = true;
                            return;
                        }
            }
            else if (e.Key == Key.Enter && (bool)GetValue(KeyboardNavigation.AcceptsReturnProperty))
            {
                if (e.OriginalSource == this)
                {
                    IsSpaceKeyDown = false;

                    if (IsMouseCaptured)
                        ReleaseMouseCapture();

                    OnClick();
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                if (IsSpaceKeyDown)
                {
                    IsSpaceKeyDown = false;

                    if (IsMouseCaptured)
                        ReleaseMouseCapture();
                }
                
                if(ShouldMove(e.Key))
                {
                    // Reads the rectangle through the drag handler's page view, shifts it by the
                    // editor's move delta and writes it back. Up lowers Y because the rectangle is
                    // in view coordinates. Example: with a delta of 1, Left moves X from 50 to 49.
                    var rect = ((AnnotationBoundingBoxEditor)DragHandler).PageView.GetAnnotationRect(Annotation);
                    var moveAmount =  PageEditorView.GetMovedDelta();

                    if (e.Key == Key.Left)
                        rect.X -= moveAmount;

                    if (e.Key == Key.Right)
                        rect.X += moveAmount;

                    if (e.Key == Key.Up)
                        rect.Y -= moveAmount;

                    if (e.Key == Key.Down)
                        rect.Y += moveAmount;

                    ((AnnotationBoundingBoxEditor)DragHandler).PageView.SetAnnotationRect(this, rect);
                }

            }
        }

        /// <summary>
        /// True only for the four arrow keys, and only when the annotation is movable.
        /// </summary>
        protected bool ShouldMove(Key key)
        {
            if (IsAnnotationMovable)
            {
                switch (key)
                {
                    case Key.Left:
                    case Key.Right:
                    case Key.Up:
                    case Key.Down:
                        return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Releasing Space ends the keyboard press. If the left mouse button is up, it releases
        /// capture and clicks when the view was still pressed; the value is copied first for the
        /// same reason as on mouse up. If the button is held, it only unpresses the view and keeps
        /// the capture.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (e.Key == Key.Space && IsSpaceKeyDown)
                if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt)
                {
                    IsSpaceKeyDown = false;

                    if (GetMouseLeftButtonReleased())
                    {
                        var _IsPressed = IsPressed;

                        if (IsMouseCaptured)
                            ReleaseMouseCapture();

                        if (_IsPressed)
                            OnClick();
                    }
                    else if (IsMouseCaptured)
                    {
                        IsPressed = false;
                    }

                    e.Handled = true;
                    return;
                }
        }

        private bool GetMouseLeftButtonReleased()
        {
            return (InputManager.Current.PrimaryMouseDevice.LeftButton == MouseButtonState.Released);
        }

        /// <summary>
        /// A tap clicks non-movable annotations and focuses the control; HoldEnter only focuses it.
        /// Both are marked handled before the base handler runs.
        /// </summary>
        protected override void OnStylusSystemGesture(System.Windows.Input.StylusSystemGestureEventArgs e)
        {
            switch (e.SystemGesture)
            {
                case SystemGesture.Tap:
                    if (!IsAnnotationMovable)
                        OnClick();

                    if (!IsKeyboardFocusWithin)
                        Focus();

                    e.Handled = true;
                    break;
                case SystemGesture.HoldEnter:
                    if (!IsKeyboardFocusWithin)
                        Focus();

                    e.Handled = true;
                    break;
            }

            base.OnStylusSystemGesture(e);
        }

        /// <summary>
        /// A touch manipulation presses the view and shows the down appearance until
        /// OnManipulationCompleted releases it.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);

            if (!IsKeyboardFocusWithin)
                Focus();

            IsPressed = true;
            InvalidateContent();
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            base.OnManipulationCompleted(e);

            IsPressed = false;
            InvalidateContent();
        }

        /// <summary>
        /// A right click focuses the control and is marked handled, so it does not reach elements
        /// beneath.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);

            if (!e.Handled)
            {
                e.Handled = true;

                if (!IsKeyboardFocusWithin)
                    Focus();
            }
        }

        /// <summary>
        /// Does nothing for an unmodified annotation. Otherwise it commits through ClearFocus and
        /// Annotation.Focus, then refreshes the viewport's annotation layer and the automation id
        /// before calling OnSaved.
        /// </summary>
        public void SaveChanges()
        {
            if (!Annotation.IsModified)
            {
                return;
            }

            // Clear Supports undo when save changes, otherwise it will show backup annotation in the canvas
            bool supportsUndo = SupportsUndo;
            Document.ClearFocus();
            Annotation.Focus();
            if(supportsUndo)
                SupportsUndo = true;

            this.PagePresentationView?.ViewportCtrl.InvalidateAnnotations();
            UpdateAnbnotationId();
            OnSaved();
        }

        /// <summary>
        /// Empty hook for subclasses, called at the end of SaveChanges.
        /// </summary>
        protected virtual void OnSaved()
        {
        }

        #region for cascades Create from Template
        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        internal virtual void StartDragging()
        {

        }
        #endregion

        #region private methods
        /// <summary>
        /// Sets the automation id to "annotation-&lt;object&gt;-&lt;generation&gt;" when the id is
        /// valid, writing only when it differs, and clears it otherwise. Example: object 12,
        /// generation 0 gives "annotation-12-0".
        /// </summary>
        protected void UpdateAnbnotationId()
        {
            if (AnnotationId.IsValid())
            {
                string automationName = "annotation-" + AnnotationId.mObject + "-" + AnnotationId.mGeneration;
                if (automationName != (GetValue(AutomationProperties.AutomationIdProperty) as string))
                {
                    SetValue(AutomationProperties.AutomationIdProperty, automationName);
                }
            }
            else
            {
                ClearValue(AutomationProperties.AutomationIdProperty);
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// https://docs.microsoft.com/en-us/previous-versions/dotnet/netframework-4.0/ms742549(v=vs.100)
    /// </summary>
    internal class AnnotationViewAutomationPeer : FrameworkElementAutomationPeer
    {
        public AnnotationViewAutomationPeer(System.Windows.FrameworkElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Reports the runtime type name, so subclasses such as ButtonWidget show their own class
        /// name to automation clients.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }
    }
}
