/*
 * Provides an interactive editor for one shape: resize, rotate and move thumbs, arrow-key nudging,
 * and an inline mode that drags the shape to text positions. Geometry lives in the Rect, FlipX,
 * FlipY and Rotation dependency properties, whose callbacks update a scale-then-rotate render
 * transform, the control size and the thumb layout. Move and resize drags capture the start rect
 * and a signed center and size, rebuild Rect on every delta through DragThumb or StoreModifiers,
 * and on completion restore on cancel and run the end and complete commands. Event wiring happens
 * in OnApplyTemplate and Loaded and is removed on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel;
using MiraLor.ViewModels;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for ShapeEditorView.xaml
    /// </summary>
    public partial class ShapeEditorView : UserControl
    {
        /// <summary>
        /// Object handed to the move, rotation and resize thumbs as their RelativeContainer in
        /// OnApplyTemplate, used by GetRelativeParent as the reference for rotation coordinates,
        /// and checked for right-to-left flow when choosing cursors. It has no change callback, so
        /// a value set after the template is applied does not reach thumbs already configured.
        /// </summary>
        public static readonly DependencyProperty ParentContainerProperty =
            DependencyProperty.Register("ParentContainer", typeof(object), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public object ParentContainer
        {
            get { return this.GetValue(ParentContainerProperty); }
            set { SetValue(ParentContainerProperty, value); }
        }
        /// <summary>
        /// Preview image source; the callback forwards it to ImageContent only once that template
        /// part exists, and OnApplyTemplate applies whatever value was set before then.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                OnSourceChanged));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Shape bounds. The coercion callback runs before the change callback, so while an inline
        /// drag is active every assignment is replaced by the inline cursor rect; the change
        /// callback then copies only width and height onto the control, which raises SizeChanged
        /// and relays the thumbs.
        /// </summary>
        public static readonly DependencyProperty RectProperty =
            DependencyProperty.Register("Rect", typeof(Rect), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(System.Windows.Rect.Empty,
                FrameworkPropertyMetadataOptions.AffectsArrange,
                OnRectChanged, OnRectCoerced));

        public Rect Rect
        {
            get { return (Rect)GetValue(RectProperty); }
            set { SetValue(RectProperty, value); }
        }

        /// <summary>
        /// Mirror flags. They reach the render transform only when CanFlip is true, but
        /// LoadModifiers still reads them to sign the size, and StoreModifiers sets them from the
        /// sign of the size after every step.
        /// </summary>
        public static readonly DependencyProperty FlipXProperty =
            DependencyProperty.Register("FlipX", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange,
                OnFlipXChanged));

        public bool FlipX
        {
            get { return (bool)GetValue(FlipXProperty); }
            set { SetValue(FlipXProperty, value); }
        }

        public static readonly DependencyProperty FlipYProperty =
            DependencyProperty.Register("FlipY", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange,
                OnFlipYChanged));

        public bool FlipY
        {
            get { return (bool)GetValue(FlipYProperty); }
            set { SetValue(FlipYProperty, value); }
        }

        /// <summary>
        /// Rotation in degrees; the callback sets the forward rotation and its negated inverse
        /// together, so resize steps and cursor selection always see a matching pair.
        /// </summary>
        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(double), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsArrange,
                OnRotationChanged));

        public double Rotation
        {
            get { return (double)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        /// <summary>
        /// Run with this control as parameter at the start and end of an inline move. The begin
        /// command runs after the inline flag is set, so any Rect assignment it makes is already
        /// coerced; the end command runs after the flag is cleared.
        /// </summary>
        public static readonly DependencyProperty BeginInlineDragCommandProperty =
            DependencyProperty.Register("BeginInlineDragCommand", typeof(ICommand), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand BeginInlineDragCommand
        {
            get { return (ICommand)GetValue(BeginInlineDragCommandProperty); }
            set { SetValue(BeginInlineDragCommandProperty, value); }
        }

        public static readonly DependencyProperty EndInlineDragCommandProperty =
            DependencyProperty.Register("EndInlineDragCommand", typeof(ICommand), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand EndInlineDragCommand
        {
            get { return (ICommand)GetValue(EndInlineDragCommandProperty); }
            set { SetValue(EndInlineDragCommandProperty, value); }
        }

        /// <summary>
        /// Executed with this control after a mouse drag or inline move that was not canceled, and
        /// when a keyboard modification is released.
        /// </summary>
        public static readonly DependencyProperty CompleteEditCommandProperty =
            DependencyProperty.Register("CompleteEditCommand", typeof(ICommand), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand CompleteEditCommand
        {
            get { return (ICommand)GetValue(CompleteEditCommandProperty); }
            set { SetValue(CompleteEditCommandProperty, value); }
        }

        /// <summary>
        /// Line shapes get only the two diagonal end thumbs, no frame and no rotation thumb, and
        /// their hit-test geometry is the outline alone. The callback only refreshes thumb
        /// visibility; HitTestGeometry is recomputed on the next outline change.
        /// </summary>
        public static readonly DependencyProperty IsLineShapeProperty =
            DependencyProperty.Register("IsLineShape", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                IsLineShapeChanged));

        public bool IsLineShape
        {
            get { return (bool)GetValue(IsLineShapeProperty); }
            set { SetValue(IsLineShapeProperty, value); }
        }

        /// <summary>
        /// Switches the move thumb between free movement and inline text positioning. The callback
        /// rewires the thumb's handlers only while the control is loaded; before that,
        /// SetupHandlers reads this value itself.
        /// </summary>
        public static readonly DependencyProperty IsInlineProperty =
            DependencyProperty.Register("IsInline", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                OnIsInlineChanged));

        public bool IsInline
        {
            get { return (bool)GetValue(IsInlineProperty); }
            set { SetValue(IsInlineProperty, value); }
        }

        /// <summary>
        /// Maps a point inside the editor to a cursor rect and text position; InlineMoveDrag calls
        /// it on every inline drag step, so inline mode needs a value here.
        /// </summary>
        public static readonly DependencyProperty InlinePositionerProperty =
            DependencyProperty.Register("InlinePositioner", typeof(IShapeEditorPosition), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public IShapeEditorPosition InlinePositioner
        {
            get { return (IShapeEditorPosition)GetValue(InlinePositionerProperty); }
            set { SetValue(InlinePositionerProperty, value); }
        }

        /// <summary>
        /// Text position chosen by the positioner during an inline drag; a canceled drag puts back
        /// the value it had when the drag began.
        /// </summary>
        public static readonly DependencyProperty InlineTextPositionProperty =
            DependencyProperty.Register("InlineTextPosition", typeof(int), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(0,
                FrameworkPropertyMetadataOptions.AffectsArrange));

        public int InlineTextPosition
        {
            get { return (int)(GetValue(InlineTextPositionProperty)); }
            set { SetValue(InlineTextPositionProperty, value); }
        }

        /// <summary>
        /// Default mode for corner resizes; holding Alt inverts it, so with this false Alt gives a
        /// proportional resize and with it true Alt gives a free one. Side thumbs and keyboard
        /// resizing are never proportional.
        /// </summary>
        public static readonly DependencyProperty ProportionalResizeProperty =
            DependencyProperty.Register("ProportionalResize", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public bool ProportionalResize
        {
            get { return (bool)GetValue(ProportionalResizeProperty); }
            set { SetValue(ProportionalResizeProperty, value); }
        }

        /// <summary>
        /// When false the rotation thumb is hidden. It is read only in RefreshControlsVisibility
        /// and has no change callback, so a new value shows on the next refresh.
        /// </summary>
        public static readonly DependencyProperty AllowRotationProperty =
            DependencyProperty.Register("AllowRotation", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        public bool AllowRotation
        {
            get { return (bool)(GetValue(AllowRotationProperty)); }
            set { SetValue(AllowRotationProperty, value); }
        }

        /// <summary>
        /// True makes the preview image follow the editor size on every size change; false keeps
        /// the image at the source's own width and height and pins it to its starting screen spot
        /// during a drag.
        /// </summary>
        public static readonly DependencyProperty IsPreviewResizeableProperty =
            DependencyProperty.Register("IsPreviewResizeable", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None,
                OnIsPreviewResizeable));

        public bool IsPreviewResizeable
        {
            get { return (bool)(GetValue(IsPreviewResizeableProperty)); }
            set { SetValue(IsPreviewResizeableProperty, value); }
        }

        /// <summary>
        /// When false the preview stays collapsed except during a modification: OnPreModify shows
        /// it on each step and FinishModification collapses it again.
        /// </summary>
        public static readonly DependencyProperty IsPreviewAlwaysVisibleProperty =
            DependencyProperty.Register("IsPreviewAlwaysVisible", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None,
                OnIsPreviewAlwaysVisibleChanged));

        public bool IsPreviewAlwaysVisible
        {
            get { return (bool)(GetValue(IsPreviewAlwaysVisibleProperty)); }
            set { SetValue(IsPreviewAlwaysVisibleProperty, value); }
        }


        public static readonly DependencyProperty DeselectCommandProperty =
            DependencyProperty.Register("DeselectCommand", typeof(ICommand), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand DeselectCommand
        {
            get { return (ICommand)GetValue(DeselectCommandProperty); }
            set { SetValue(DeselectCommandProperty, value); }
        }

        public static readonly DependencyProperty HandlersProperty =
            DependencyProperty.Register("Handlers", typeof(IList<IPointViewModel>), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public IList<IPointViewModel> Handlers
        {
            get { return (IList<IPointViewModel>)(GetValue(HandlersProperty)); }
            set { SetValue(HandlersProperty, value); }
        }

        private static readonly DependencyProperty HandlersVisibilityProperty =
            DependencyProperty.Register("HandlersVisibility", typeof(Visibility), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.None));

        public Visibility HandlersVisibility
        {
            get { return (Visibility)(GetValue(HandlersVisibilityProperty)); }
            private set { SetValue(HandlersVisibilityProperty, value); }
        }

        /// <summary>
        /// Layout constants in device-independent units: the frame extends FrameMargin past every
        /// edge, side and rotation thumbs are centered using their sizes, arrow keys resize by
        /// KeyboardResizeStep and move by KeyboardMoveStep, and rotation snaps when within
        /// RotationSnapTolerance degrees of a multiple of 45.
        /// </summary>
        private static readonly double FrameMargin = 1;
        private static readonly double SideThumbSize = 12;
        private static readonly double RotateThumbSize = 12;
        private static readonly double KeyboardResizeStep = 10;
        private static readonly double KeyboardMoveStep = 1;
        private static readonly int RotationSnapTolerance = 3;

        /// <summary>
        /// The change callback derives HitTestGeometry from this outline.
        /// </summary>
        public static readonly DependencyProperty OutlineGeometryProperty =
            DependencyProperty.Register("OutlineGeometry", typeof(Geometry), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                OutlineGeometryChanged));

        public Geometry OutlineGeometry
        {
            get { return (Geometry)(GetValue(OutlineGeometryProperty)); }
            set { SetValue(OutlineGeometryProperty, value); }
        }

        public static readonly DependencyProperty OutlineStrokeProperty =
            DependencyProperty.Register("OutlineStroke", typeof(Brush), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public Brush OutlineStroke
        {
            get { return (Brush)(GetValue(OutlineStrokeProperty)); }
            set { SetValue(OutlineStrokeProperty, value); }
        }

        public static readonly DependencyProperty OutlineStrokeThicknessProperty =
            DependencyProperty.Register("OutlineStrokeThickness", typeof(double), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.None));

        public double OutlineStrokeThickness
        {
            get { return (double)(GetValue(OutlineStrokeThicknessProperty)); }
            set { SetValue(OutlineStrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty HitTestGeometryProperty =
            DependencyProperty.Register("HitTestGeometry", typeof(Geometry), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public Geometry HitTestGeometry
        {
            get { return (Geometry)(GetValue(HitTestGeometryProperty)); }
            set { SetValue(HitTestGeometryProperty, value); }
        }

        public static readonly DependencyProperty HitTestStrokeThicknessProperty =
            DependencyProperty.Register("HitTestStrokeThickness", typeof(double), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata((double)3, FrameworkPropertyMetadataOptions.None));

        public double HitTestStrokeThickness
        {
            get { return (double)(GetValue(HitTestStrokeThicknessProperty)); }
            set { SetValue(HitTestStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Minimum width for mouse resize drags; the default NaN leaves the width unclamped, and
        /// keyboard resizing through ChangeSize does not consult it.
        /// </summary>
        public static readonly DependencyProperty MinSizeXProperty =
            DependencyProperty.Register("MinSizeX", typeof(double), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsArrange));

        public double MinSizeX
        {
            get { return (double)(GetValue(MinSizeXProperty)); }
            set { SetValue(MinSizeXProperty, value); }
        }

        /// <summary>
        /// Minimum height, applied in DragThumb the same way as MinSizeX.
        /// </summary>
        public static readonly DependencyProperty MinSizeYProperty =
            DependencyProperty.Register("MinSizeY", typeof(double), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsArrange));

        public double MinSizeY
        {
            get { return (double)(GetValue(MinSizeYProperty)); }
            set { SetValue(MinSizeYProperty, value); }
        }

        /// <summary>
        /// Rect captured when a move or resize drag starts; canceled or sub-pixel drags restore it,
        /// and proportional resizes scale against its width and height.
        /// </summary>
        private Rect _dragStartedRect;

        /// <summary>
        /// Executed with a null parameter when Space is pressed during a free move drag, if its
        /// CanExecute agrees.
        /// </summary>
        public static readonly DependencyProperty DropACopyCommandProperty =
            DependencyProperty.Register("DropACopyCommand", typeof(ICommand), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand DropACopyCommand
        {
            get { return (ICommand)GetValue(DropACopyCommandProperty); }
            set { SetValue(DropACopyCommandProperty, value); }
        }

        /// <summary>
        /// Begin, per-step and end modification commands, each executed with this control as
        /// parameter: begin from StartModification, per-step after every move, resize or rotation
        /// delta, end from FinishModification whether or not the drag was canceled.
        /// </summary>
        public static readonly DependencyProperty BeginModificationCommandProperty =
            DependencyProperty.Register("BeginModificationCommand", typeof(ICommand), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand BeginModificationCommand
        {
            get { return (ICommand)GetValue(BeginModificationCommandProperty); }
            set { SetValue(BeginModificationCommandProperty, value); }
        }

        public static readonly DependencyProperty ModificationCommandProperty =
            DependencyProperty.Register("ModificationCommand", typeof(ICommand), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand ModificationCommand
        {
            get { return (ICommand)GetValue(ModificationCommandProperty); }
            set { SetValue(ModificationCommandProperty, value); }
        }

        public static readonly DependencyProperty EndModificationCommandProperty =
            DependencyProperty.Register("EndModificationCommand", typeof(ICommand), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public ICommand EndModificationCommand
        {
            get { return (ICommand)GetValue(EndModificationCommandProperty); }
            set { SetValue(EndModificationCommandProperty, value); }
        }

        /// <summary>
        /// Render transform parts. Scale is applied before rotation, so mirroring happens in the
        /// shape's own axes; the reverse rotation maps screen-space drag deltas back into those
        /// axes for DragThumb.
        /// </summary>
        private ScaleTransform _scaleTransform = new ScaleTransform(1, 1);
        private RotateTransform _rotateTransform = new RotateTransform(0);
        private RotateTransform _reverseRotationTransform = new RotateTransform(0);

        public ShapeEditorView()
        {
            InitializeComponent();

            // Callbacks change these member transforms in place, so RenderTransform stays this
            // same group for the life of the control.
            _groupTransform = new TransformGroup();
            _groupTransform.Children.Add(_scaleTransform);
            _groupTransform.Children.Add(_rotateTransform);

            this.RenderTransform = _groupTransform;
        }
        /// <summary>
        /// Raised with the handler's point view model when a handler thumb drag starts or
        /// completes; the handler drag methods do nothing when no listener is attached.
        /// </summary>
        public delegate void HandlerStartStopDelegate(IPointViewModel handlerModel);

        public event HandlerStartStopDelegate HandlerDragStarted;
        public event HandlerStartStopDelegate HandlerDragCompleted;

        /// <summary>
        /// Template parts, looked up by name in OnApplyTemplate; several methods return early while
        /// SizeTopLeft or Rotate is still null, that is, before the template is applied.
        /// </summary>
        private ShapeEditorThumb Rotate { get; set; }
        private Image ImageContent { get; set; }
        private ThumbWithRightTap MoveThumb { get; set; }
        private ShapeEditorThumb SizeTopLeft { get; set; }
        private ShapeEditorThumb SizeTopRight { get; set; }
        private ShapeEditorThumb SizeBottomRight { get; set; }
        private ShapeEditorThumb SizeBottomLeft { get; set; }
        private ShapeEditorThumb SizeTop { get; set; }
        private ShapeEditorThumb SizeRight { get; set; }
        private ShapeEditorThumb SizeBottom { get; set; }
        private ShapeEditorThumb SizeLeft { get; set; }
        private Border Frame { get; set; }
        private Rectangle CursorFrame { get; set; }
        private ItemsControl HandlersControl { get; set; }
        /// <summary>
        /// Resolves template parts, then wires thumbs, visibility and cursors. The as-casts yield
        /// null for a missing or mistyped part, and the following lines dereference MoveThumb,
        /// Rotate and ImageContent, so the template has to supply them.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Rotate = GetTemplateChild("Rotate") as ShapeEditorThumb;
            ImageContent = GetTemplateChild("ImageContent") as Image;
            MoveThumb = GetTemplateChild("MoveThumb") as ThumbWithRightTap;
            MoveThumb.RelativeContainer = this.ParentContainer;
            SizeTopLeft = GetTemplateChild("SizeTopLeft") as ShapeEditorThumb;
            SizeTopRight = GetTemplateChild("SizeTopRight") as ShapeEditorThumb;
            SizeBottomRight = GetTemplateChild("SizeBottomRight") as ShapeEditorThumb;
            SizeBottomLeft = GetTemplateChild("SizeBottomLeft") as ShapeEditorThumb;
            SizeTop = GetTemplateChild("SizeTop") as ShapeEditorThumb;
            SizeRight = GetTemplateChild("SizeRight") as ShapeEditorThumb;
            SizeBottom = GetTemplateChild("SizeBottom") as ShapeEditorThumb;
            SizeLeft = GetTemplateChild("SizeLeft") as ShapeEditorThumb;
            Frame = GetTemplateChild("Frame") as Border;
            CursorFrame = GetTemplateChild("CursorFrame") as Rectangle;
            HandlersControl = GetTemplateChild("HandlersControl") as ItemsControl;

            // The static _rotateCursor field is passed by reference, so every editor instance
            // works with the one shared field.
            Rotate.Cursor = CursorUtils.EnsureCursor(ref _rotateCursor, "RotationHandle.cur");
            Rotate.RelativeContainer = this.ParentContainer;
            SetupResizeThumbs();

            ImageContent.Visibility = IsPreviewAlwaysVisible ? Visibility.Visible : Visibility.Collapsed;
            // CleanHandlers before SetupHandlers keeps each subscription single, because
            // UserControl_Loaded repeats the same pair.
            CleanHandlers();
            SetupHandlers();

            // Applies a Source set before the template existed, when OnSourceChanged could not
            // reach ImageContent.
            ApplyImageSource(Source);

            // Cursors and visibility depend on rotation, flips and mode flags that may have been
            // set before the parts existed.
            UpdateSizeCursors();
            RefreshControlsVisibility();
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null && view.ImageContent != null)
            {
                ImageSource source = e.NewValue as ImageSource;
                view.ApplyImageSource(source);
            }
        }

        private static void OnIsPreviewResizeable(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            // Only switching to non-resizeable acts here; switching back is handled by
            // UpdateThumbsPositions, which sizes the image to the editor on the next size change.
            if (view != null && !view.IsPreviewResizeable && view.ImageContent != null && view.ImageContent.Source != null)
            {
                view.ImageContent.Width = view.ImageContent.Source.Width;
                view.ImageContent.Height = view.ImageContent.Source.Height;
            }
        }

        /// <summary>
        /// While an inline drag is active this returns the inline cursor rect for every assignment,
        /// and any other incoming value is saved as the rect to restore when the drag ends, so
        /// bindings can keep pushing bounds without moving the editor off the cursor.
        /// </summary>
        private static object OnRectCoerced(DependencyObject d, object baseValue)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null && baseValue is Rect)
            {
                Rect rc = (Rect)baseValue;
                if (view._inInlineDrag)
                {
                    if (rc != view._inlineCursorRect)
                    {
                        view._rectBeforeInlineMove = rc;
                    }
                    return view._inlineCursorRect;
                }
                return rc;
            }
            return baseValue;
        }

        private static void OnRectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null && e.NewValue is Rect)
            {
                Rect rc = (Rect)(e.NewValue);
                // Setting Width and Height raises SizeChanged, which repositions the frame, cursor
                // frame and thumbs.
                view.Width = rc.Width;
                view.Height = rc.Height;
            }
        }

        private static void OnFlipXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null)
            {
                bool flip = (bool)(e.NewValue);
                ScaleTransform tr = view._scaleTransform;
                // Mirroring needs both the flag and CanFlip; OnIsCanFlipChanged recomputes both
                // axes when CanFlip changes.
                tr.ScaleX = flip && view.CanFlip ? -1 : 1;
                view.InvalidateMeasure();
                // Flipping one axis swaps which diagonal cursor suits each corner, so cursors are
                // reassigned.
                view.UpdateSizeCursors();
            }
        }

        private static void OnFlipYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null)
            {
                bool flip = (bool)(e.NewValue);
                ScaleTransform tr = view._scaleTransform;
                tr.ScaleY = flip && view.CanFlip ? -1 : 1;
                view.InvalidateMeasure();
                view.UpdateSizeCursors();
            }
        }

        private static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null)
            {
                double angle = (double)(e.NewValue);
                view._rotateTransform.Angle = angle;
                // The inverse is kept as the exact negation so DragThumb can turn a screen delta
                // into the shape's unrotated axes.
                view._reverseRotationTransform.Angle = -angle;
                view.InvalidateMeasure();
                view.UpdateSizeCursors();
            }
        }

        private static void IsLineShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null)
            {
                view.RefreshControlsVisibility();
            }
        }

        private static void OnIsInlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null)
            {
                // Before Loaded, SetupHandlers reads IsInline itself, so only a loaded control
                // with its template applied needs rewiring here.
                if (view._isLoaded && view.MoveThumb != null)
                {
                    bool isInline = (bool)e.NewValue;
                    // Unhooks the handler set matching the old mode before hooking the set for the
                    // new one; removing with a freshly created delegate works because delegates
                    // compare equal by target and method.
                    if ((bool)e.OldValue == true)
                    {
                        view.MoveThumb.AbsoluteDragStarted -= new ThumbWithRightTap.AbsoluteDragDelegate(view.InlineMoveDragStarted);
                        view.MoveThumb.AbsoluteDrag -= new ThumbWithRightTap.AbsoluteDragDelegate(view.InlineMoveDrag);
                        view.MoveThumb.DragCompleted -= new DragCompletedEventHandler(view.InlineMoveDragCompleted);
                    }
                    else
                    {
                        view.MoveThumb.AbsoluteDragDelta -= new ThumbWithRightTap.AbsoluteDragDelegate(view.MoveThumb_DragDelta);
                        view.CleanStartStopDrag(view.MoveThumb);
                    }
                    if (isInline)
                    {
                        view.MoveThumb.AbsoluteDragStarted += new ThumbWithRightTap.AbsoluteDragDelegate(view.InlineMoveDragStarted);
                        view.MoveThumb.AbsoluteDrag += new ThumbWithRightTap.AbsoluteDragDelegate(view.InlineMoveDrag);
                        view.MoveThumb.DragCompleted += new DragCompletedEventHandler(view.InlineMoveDragCompleted);
                    }
                    else
                    {
                        view.MoveThumb.AbsoluteDragDelta += new ThumbWithRightTap.AbsoluteDragDelegate(view.MoveThumb_DragDelta);
                        view.SetupStartStopDrag(view.MoveThumb);
                    }
                }
            }
        }

        private static void OnIsPreviewAlwaysVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null && view.ImageContent != null)
            {
                var visible = (bool)e.NewValue;
                view.ImageContent.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds the hit-test geometry: for a non-line shape, a copy of the outline plus an
        /// unfilled rectangle around the editor with Nonzero fill; for a line shape or a null
        /// outline, the outline itself.
        /// </summary>
        private static void OutlineGeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs baseValue)
        {
            ShapeEditorView editor = d as ShapeEditorView;
            if (editor == null)
            {
                return;
            }

            if (editor.OutlineGeometry != null && !editor.IsLineShape)
            {
                var final = new PathGeometry();
                // Working on a clone leaves the bound OutlineGeometry untouched and gives a
                // modifiable copy even when the original is frozen.
                var clone = editor.OutlineGeometry.Clone();
                // A PathGeometry copy is extended directly; any other geometry kind is wrapped
                // into the empty PathGeometry so a figure can be appended.
                if (clone is PathGeometry pg)
                {
                    final = pg;
                }
                else
                {
                    final.AddGeometry(clone);
                }

                // The rectangle uses Width and Height as they are at the moment the outline
                // changes.
                final.Figures.Add(editor.RectangleFigure());
                final.FillRule = FillRule.Nonzero;

                editor.HitTestGeometry = final;
                return;
            }

            editor.HitTestGeometry = editor.OutlineGeometry;
        }

        /// <summary>
        /// Closed, unfilled rectangle from (0,0) to (Width, Height), traced down the left side
        /// first; with Width 100 and Height 40 its corners are (0,0), (0,40), (100,40), (100,0).
        /// </summary>
        private PathFigure RectangleFigure()
        {
            var figure = new PathFigure { StartPoint = new Point(0, 0) };
            figure.Segments.Add(new LineSegment(new Point(0, this.Height), true));
            figure.Segments.Add(new LineSegment(new Point(this.Width, this.Height), true));
            figure.Segments.Add(new LineSegment(new Point(this.Width, 0), true));
            figure.Segments.Add(new LineSegment(new Point(0, 0), true));
            figure.IsClosed = true;
            figure.IsFilled = false;
            return figure;
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView editor = d as ShapeEditorView;
            if (editor == null)
            {
                return;
            }
            // Read-only hides all resize and rotation thumbs and the move thumb through
            // RefreshControlsVisibility.
            editor.RefreshControlsVisibility();
        }

        /// <summary>
        /// CanFlip gates both mirror axes at once; with CanFlip false both scales are 1 whatever
        /// FlipX and FlipY say.
        /// </summary>
        private static void OnIsCanFlipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShapeEditorView view = d as ShapeEditorView;
            if (view != null)
            {
                bool flip = (bool)(e.NewValue);
                ScaleTransform tr = view._scaleTransform;
                tr.ScaleX = flip && view.FlipX ? -1 : 1;
                tr.ScaleY = flip && view.FlipY ? -1 : 1;
                view.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Standard 2D rotation about a center. With center (0,0) and 90 degrees, (1,0) maps to
        /// (cos 90, sin 90), about (0,1); in WPF's downward y axis that is a clockwise turn on
        /// screen.
        /// </summary>
        private static Point RotatePoint(Point pointToRotate, Point centerPoint, double angleInDegrees)
        {
            double angleInRadians = angleInDegrees * (Math.PI / 180);
            double cosTheta = Math.Cos(angleInRadians);
            double sinTheta = Math.Sin(angleInRadians);
            return new Point
            {
                X = (cosTheta * (pointToRotate.X - centerPoint.X) - sinTheta * (pointToRotate.Y - centerPoint.Y) + centerPoint.X),
                Y = (sinTheta * (pointToRotate.X - centerPoint.X) + cosTheta * (pointToRotate.Y - centerPoint.Y) + centerPoint.Y)
            };
        }

        /// <summary>
        /// Needs ImageContent to exist. In fixed-size preview mode the image takes the source's own
        /// width and height instead of the editor's.
        /// </summary>
        private void ApplyImageSource(ImageSource imageSource)
        {
            this.ImageContent.Source = imageSource;
            if (!this.IsPreviewResizeable && imageSource != null)
            {
                this.ImageContent.Width = imageSource.Width;
                this.ImageContent.Height = imageSource.Height;
            }
        }

        /// <summary>
        /// Hooks the shared start and completion handlers used by free move drags;
        /// CleanStartStopDrag removes the same pair.
        /// </summary>
        private void SetupStartStopDrag(ThumbWithRightTap thumb)
        {
            thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
            thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        }

        private void SetupStartStopDrag(Thumb thumb)
        {
            thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
            thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        }

        /// <summary>
        /// Each resize thumb carries its axis directions in a closure: -1 means the thumb sits on
        /// the left or top edge, 1 on the right or bottom, 0 that the axis is unaffected. The thumb
        /// also gets the same RelativeContainer as the move and rotation thumbs.
        /// </summary>
        private void SetupResizeDrag(ShapeEditorThumb thumb, int xidx, int yidx)
        {
            thumb.DragStarted += new DragStartedEventHandler((s, e) => ResizeThumb_DragStarted(s, e, xidx, yidx));
            thumb.DragCompleted += new DragCompletedEventHandler(ResizeThumb_DragCompleted);
            thumb.RelativeContainer = this.ParentContainer;
            thumb.AbsoluteDragDelta += new ShapeEditorThumb.AbsoluteDragDelegate(ResizeThumb_DragDelta);
        }

        private void CleanStartStopDrag(ThumbWithRightTap thumb)
        {
            thumb.DragStarted -= new DragStartedEventHandler(Thumb_DragStarted);
            thumb.DragCompleted -= new DragCompletedEventHandler(Thumb_DragCompleted);
        }

        private void CleanStartStopDrag(Thumb thumb)
        {
            thumb.DragStarted -= new DragStartedEventHandler(Thumb_DragStarted);
            thumb.DragCompleted -= new DragCompletedEventHandler(Thumb_DragCompleted);
        }

        private void SetupResizeThumbs()
        {
            // Corners change two edges, side thumbs one; for example SizeLeft (-1, 0) grows the
            // width when dragged toward negative x and leaves the height alone.
            SetupResizeDrag(SizeTopLeft, -1, -1);
            SetupResizeDrag(SizeTopRight, 1, -1);
            SetupResizeDrag(SizeBottomRight, 1, 1);
            SetupResizeDrag(SizeBottomLeft, -1, 1);
            SetupResizeDrag(SizeTop, 0, -1);
            SetupResizeDrag(SizeRight, 1, 0);
            SetupResizeDrag(SizeBottom, 0, 1);
            SetupResizeDrag(SizeLeft, -1, 0);
        }

        /// <summary>
        /// Hooks size, visibility, rotation and move events, returning early before the template is
        /// applied. Which move handlers are hooked depends on IsInline at this moment;
        /// CleanHandlers removes the set matching IsInline when it runs.
        /// </summary>
        private void SetupHandlers()
        {
            if (Rotate == null)
            {
                return;
            }

            this.SizeChanged += new SizeChangedEventHandler(ShapeEditorView_SizeChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ShapeEditorView_IsVisibleChanged);
            this.Rotate.AbsoluteDragStarted += new ShapeEditorThumb.AbsoluteDragDelegate(Rotate_DragStarted);
            this.Rotate.AbsoluteDrag += new ShapeEditorThumb.AbsoluteDragDelegate(Rotate_Drag);
            this.Rotate.DragCompleted += new DragCompletedEventHandler(Rotate_DragCompleted);
            if (IsInline)
            {
                MoveThumb.AbsoluteDragStarted += new ThumbWithRightTap.AbsoluteDragDelegate(InlineMoveDragStarted);
                MoveThumb.AbsoluteDrag += new ThumbWithRightTap.AbsoluteDragDelegate(InlineMoveDrag);
                MoveThumb.DragCompleted += new DragCompletedEventHandler(InlineMoveDragCompleted);
            }
            else
            {
                MoveThumb.AbsoluteDragDelta += new ThumbWithRightTap.AbsoluteDragDelegate(MoveThumb_DragDelta);
                SetupStartStopDrag(MoveThumb);
            }

            this.PreviewMouseDown += ShapeEditorView_PreviewMouseDown;
            // Runs the visibility handler once by hand so keyboard hooks and focus match the
            // current visibility without waiting for a change event.
            ShapeEditorView_IsVisibleChanged(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Tells OnIsInlineChanged whether the move thumb's handlers are currently wired by Loaded.
        /// </summary>
        bool _isLoaded = false;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Rewires from scratch because OnApplyTemplate may already have subscribed the same
            // handlers.
            CleanHandlers();
            SetupHandlers();
            _isLoaded = true;
        }

        /// <summary>
        /// Counterpart of SetupHandlers; it picks which move handlers to remove from the current
        /// IsInline.
        /// </summary>
        private void CleanHandlers()
        {
            if (Rotate == null)
            {
                return;
            }

            this.PreviewMouseDown -= ShapeEditorView_PreviewMouseDown;
            this.SizeChanged -= new SizeChangedEventHandler(ShapeEditorView_SizeChanged);
            this.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(ShapeEditorView_IsVisibleChanged);
            this.Rotate.AbsoluteDragStarted -= new ShapeEditorThumb.AbsoluteDragDelegate(Rotate_DragStarted);
            this.Rotate.AbsoluteDrag -= new ShapeEditorThumb.AbsoluteDragDelegate(Rotate_Drag);
            this.Rotate.DragCompleted -= new DragCompletedEventHandler(Rotate_DragCompleted);
            if (this.IsInline)
            {
                MoveThumb.AbsoluteDragStarted -= new ThumbWithRightTap.AbsoluteDragDelegate(InlineMoveDragStarted);
                MoveThumb.AbsoluteDrag -= new ThumbWithRightTap.AbsoluteDragDelegate(InlineMoveDrag);
                MoveThumb.DragCompleted -= new DragCompletedEventHandler(InlineMoveDragCompleted);
            }
            else
            {
                this.MoveThumb.AbsoluteDragDelta -= new ThumbWithRightTap.AbsoluteDragDelegate(this.MoveThumb_DragDelta);
                CleanStartStopDrag(MoveThumb);
            }
        }

        void ShapeEditorView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown tunnels through this control first, so a press anywhere inside it,
            // thumbs included, takes keyboard focus and lets arrow, Delete and Space keys reach
            // OnEditorKey.
            Focus();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // With _isLoaded false, OnIsInlineChanged leaves the move thumb alone until Loaded
            // wires it again.
            CleanHandlers();
            _isLoaded = false;
        }

        private void ShapeEditorView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateThumbsPositions(e.NewSize.Width, e.NewSize.Height);
        }

        /// <summary>
        /// Lays out frame, cursor frame, side thumbs and rotation thumb for a new size. For width
        /// 100 the top and bottom thumbs land at left (100 - 12) / 2 = 44, centered, and the frame
        /// becomes 102 wide, one unit outside each edge.
        /// </summary>
        private void UpdateThumbsPositions(double newW, double newH)
        {
            if (IsPreviewResizeable)
            {
                ImageContent.Width = newW;
                ImageContent.Height = newH;
            }
            else
            {
                // A fixed-size preview stays at the screen point captured in StartModification:
                // converting that point back to local coordinates on each resize cancels the
                // editor's own movement. FinishModification resets the offset to 0.
                if (_inSizeModification)
                {
                    var pt = base.PointFromScreen(_imageContentTopLeft);
                    Canvas.SetLeft(ImageContent, pt.X);
                    Canvas.SetTop(ImageContent, pt.Y);
                }
            }

            Frame.Width = newW + FrameMargin * 2;
            Frame.Height = newH + FrameMargin * 2;

            CursorFrame.Width = newW;
            CursorFrame.Height = newH;

            Canvas.SetLeft(SizeTop, (newW - SideThumbSize) / 2);
            Canvas.SetLeft(SizeBottom, (newW - SideThumbSize) / 2);

            Canvas.SetLeft(Rotate, (newW - RotateThumbSize) / 2);

            Canvas.SetTop(SizeLeft, (newH - SideThumbSize) / 2);
            Canvas.SetTop(SizeRight, (newH - SideThumbSize) / 2);
        }

        /// <summary>
        /// Applies one resize step to the running center and signed size rather than to Rect, so
        /// the proportional adjustment made in StoreModifiers never feeds into later steps. The
        /// screen delta is rotated by the inverse angle into the shape's axes, the size grows by
        /// the delta times the axis index, and the center moves half that change, rotated back, so
        /// the opposite edge stays in place.
        /// </summary>
        private void DragThumb(int xidx, int yidx, double dX, double dY)
        {
            // Only corner thumbs can resize proportionally; the Alt key inverts the
            // ProportionalResize default.
            bool proportional = (xidx != 0 && yidx != 0 && ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) != ProportionalResize);

            var center = this._nonProportionalCenter;
            var size = this._nonProportionalSize;

            var delta = new Point(dX, dY);
            delta = _reverseRotationTransform.Transform(delta);

            Point prevSize = size;
            double dx = delta.X;
            double dy = delta.Y;
            // Example: the right thumb (xidx 1) dragged 10 along the shape's x axis adds 10 to the
            // width; the left thumb (xidx -1) dragged by -10 also adds 10, and in both cases the
            // center later moves by dx / 2 toward the dragged edge.
            size.X += dx * xidx;
            size.Y += dy * yidx;

            // NaN means no minimum. When the size is already at the minimum, the axis index is
            // zeroed so the center stops moving. Otherwise dx becomes the delta that was still
            // allowed: the size change times the index, so it keeps the drag's direction.
            if (!double.IsNaN(MinSizeX))
            {
                if (size.X < MinSizeX)
                {
                    size.X = MinSizeX;
                    if (prevSize.X == size.X)
                    {
                        xidx = 0;
                    }
                    else
                    {
                        // Example: width 30, MinSizeX 20, left thumb dragged by +15: the width
                        // would be 15, is clamped to 20, and dx becomes (20 - 30) * -1 = 10, so
                        // the center moves 5 and the right edge stays put.
                        dx = (size.X - prevSize.X) * xidx;
                    }
                }
            }

            if (!double.IsNaN(MinSizeY))
            {
                if (size.Y < MinSizeY)
                {
                    size.Y = MinSizeY;
                    if (prevSize.Y == size.Y)
                    {
                        yidx = 0;
                    }
                    else
                    {
                        dy = (size.Y - prevSize.Y) * yidx;
                    }
                }
            }

            if (xidx != 0)
            {
                // Half the allowed change per axis, turned back into screen axes by the forward
                // rotation, keeps the edge opposite the thumb fixed on screen.
                var offset = new Point(dx / 2, 0);
                offset = _rotateTransform.Transform(offset);
                center.Offset(offset.X, offset.Y);
            }

            if (yidx != 0)
            {
                var offset = new Point(0, dy / 2);
                offset = _rotateTransform.Transform(offset);
                center.Offset(offset.X, offset.Y);
            }

            // Saves the center and size for the next step, then writes Rect, FlipX and FlipY; a
            // negative size here turns on the flip for that axis.
            StoreModifiers(center, size, proportional, xidx, yidx);
        }

        // Move
        private void MoveThumb_DragDelta(object sender, double dX, double dY)
        {
            // dX and dY are screen-space deltas, so the center shifts by them directly with no
            // rotation or flip correction, and the size is written back unchanged.
            OnPreModify();

            Point center, size;
            LoadModifiers(out center, out size);
            center.Offset(dX, dY);
            StoreModifiers(center, size, false, 0, 0);

            OnPostModify();
        }

        /// <summary>
        /// Drag state: the resize and move flags gate Shift and Space handling and block keyboard
        /// edits, and the size-modification flag also pins a fixed-size preview while a drag runs.
        /// </summary>
        private double _startAngle;
        bool _inResizeDrag = false;
        bool _inMoveDrag = false;
        private bool _inSizeModification = false;

        /// <summary>
        /// Starts a mouse modification only when the control is enabled: marks the drag, records
        /// the editor's screen origin for the fixed-size preview, dims the preview to 60 percent
        /// and runs BeginModificationCommand. Callers skip their own setup when it returns false.
        /// </summary>
        private bool StartModification()
        {
            if (base.IsEnabled)
            {
                IsDragStarted = true;
                _inSizeModification = true;
                _imageContentTopLeft = base.PointToScreen(new Point(0, 0));
                ImageContent.Opacity = 0.6;
                if (this.BeginModificationCommand != null)
                {
                    BeginModificationCommand.Execute(this);
                }
                return true;
            }
            return false;

        }

        /// <summary>
        /// Shows a hidden preview for the length of the drag; FinishModification collapses it
        /// again.
        /// </summary>
        private void OnPreModify()
        {
            if (!IsPreviewAlwaysVisible)
            {
                this.ImageContent.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs after each step, when Rect or Rotation already hold the new values.
        /// </summary>
        private void OnPostModify()
        {
            if (ModificationCommand != null)
            {
                ModificationCommand.Execute(this);
            }
        }

        /// <summary>
        /// Ends a mouse modification: clears the drag flags, restores preview visibility, position
        /// and opacity, and runs EndModificationCommand every time; CompleteEditCommand runs only
        /// when the drag was not canceled.
        /// </summary>
        private void FinishModification(bool isCanceled)
        {
            IsDragStarted = false;
            _inSizeModification = false;
            if (!IsPreviewAlwaysVisible)
            {
                this.ImageContent.Visibility = Visibility.Collapsed;
            }
            Canvas.SetLeft(ImageContent, 0);
            Canvas.SetTop(ImageContent, 0);
            ImageContent.Opacity = 1;
            if (this.EndModificationCommand != null)
            {
                EndModificationCommand.Execute(this);
            }

            if (!isCanceled && this.CompleteEditCommand != null)
            {
                this.CompleteEditCommand.Execute(this);
            }

            this.BringIntoView();
        }

        /// <summary>
        /// Inline drag state: the rect to restore at the end, the positioner's latest cursor rect
        /// that coercion forces onto Rect, the text position and rotation to restore, and the flag
        /// that switches coercion on.
        /// </summary>
        private Rect _rectBeforeInlineMove;
        private Rect _inlineCursorRect;
        private TransformGroup _groupTransform;
        private bool _inInlineDrag = false;
        private int _inlineTextPosBeforeMove;
        private double _rotationBeforeMove = 0;

        /// <summary>
        /// Running center and signed size for resize steps, kept apart from Rect because Rect
        /// carries the proportional adjustment; the thumb indices pick the axes of the current
        /// resize drag, and the screen point pins the fixed-size preview.
        /// </summary>
        private Point _nonProportionalCenter;
        private Point _nonProportionalSize;
        private int _thumbXIdx;
        private int _thumbYIdx;
        private Point _imageContentTopLeft;
        /// <summary>
        /// True from an arrow key press that changed the shape until the key release that completes
        /// it.
        /// </summary>
        private bool _isInKeyboardModification = false;

        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e, int xidx, int yidx)
        {
            // Captures the starting rect, the thumb's axis indices and the signed center and size
            // that DragThumb will accumulate into.
            if (StartModification())
            {
                this._dragStartedRect = this.Rect;
                _inResizeDrag = true;
                this._thumbXIdx = xidx;
                this._thumbYIdx = yidx;
                LoadModifiers(out this._nonProportionalCenter, out this._nonProportionalSize);
            }
        }

        private static Point RectCenter(Rect rc)
        {
            // Example: a rect at (10, 20) sized 100 by 50 has center (60, 45).
            return new Point(rc.Left + rc.Width / 2, rc.Top + rc.Height / 2);

        }

        private void LoadModifiers(out Point center, out Point size)
        {
            // Size comes back signed: with FlipX set, a 100 by 50 rect gives size (-100, 50),
            // which StoreModifiers turns back into the same rect with FlipX kept.
            Rect actualRect = this.Rect;
            center = RectCenter(actualRect);
            size = new Point(actualRect.Width * (FlipX ? -1 : 1), actualRect.Height * (FlipY ? -1 : 1));
        }

        private void StoreModifiers(Point center, Point size, bool proportional, int xidx, int yidx)
        {
            // Running values are saved before any proportional adjustment. In proportional mode
            // the larger of the two ratios against the drag start rect wins, keeping each axis's
            // sign: from 100 by 50, a size of 120 by 80 gives max(1.2, 1.6) = 1.6, so 160 by 80.
            this._nonProportionalCenter = center;
            this._nonProportionalSize = size;
            double absWidth, absHeight;
            if (proportional)
            {
                double scale = Math.Max(Math.Abs(size.X) / this._dragStartedRect.Width, Math.Abs(size.Y) / this._dragStartedRect.Height);
                Point sz = new Point()
                {
                    X = scale * this._dragStartedRect.Width * Math.Sign(size.X),
                    Y = scale * this._dragStartedRect.Height * Math.Sign(size.Y)
                };

                // This code drives the thumb to the mouse.
                Point extraTranslate = new Point(
                    (sz.X - size.X) * xidx / 2,
                    (sz.Y - size.Y) * yidx / 2);
                // Continuing the example, the width gained 40 beyond the raw size, so with xidx 1
                // the center shifts 20 along the shape's x axis, rotated into screen axes, and the
                // opposite corner stays fixed.
                extraTranslate = this._rotateTransform.Transform(extraTranslate);
                center.Offset(extraTranslate.X, extraTranslate.Y);

                size = sz;
            }

            // Rect width and height are never negative; the sign of each axis survives only as
            // FlipX and FlipY.
            absWidth = Math.Abs(size.X);
            absHeight = Math.Abs(size.Y);
            FlipX = size.X < 0;
            FlipY = size.Y < 0;
            // Center minus half the size gives the top-left: center (60, 45) with size 100 by 50
            // yields (10, 20, 100, 50).
            Rect = new Rect(center.X - absWidth / 2, center.Y - absHeight / 2, absWidth, absHeight);
        }

        private void ResizeThumb_DragDelta(ShapeEditorThumb sender, double dX, double dY)
        {
            // The sender is not read, which lets OnEditorKey call this with null and a zero delta.
            OnPreModify();

            DragThumb(_thumbXIdx, _thumbYIdx, dX, dY);

            OnPostModify();
        }

        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A canceled resize puts the starting rect back before FinishModification, so the end
            // command sees the original bounds.
            if (e.Canceled)
            {
                Rect = _dragStartedRect;
            }
            _inResizeDrag = false;

            FinishModification(e.Canceled);
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Records the rect for cancel and the running center and size, only if
            // StartModification allowed the drag.
            if (StartModification())
            {
                _inMoveDrag = true;
                this._dragStartedRect = this.Rect;

                LoadModifiers(out this._nonProportionalCenter, out this._nonProportionalSize);
            }
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            _inMoveDrag = false;

            // A move that leaves the top-left within one unit on both axes, such as an offset of
            // (0.4, -0.7), counts as a cancel: the start rect is restored and CompleteEditCommand
            // is skipped, so a plain click does not execute it.
            var completeCancel = e.Canceled;
            var offset = Rect.TopLeft - _dragStartedRect.TopLeft;
            if (Math.Abs(offset.X) < 1 && Math.Abs(offset.Y) < 1)
                completeCancel = true;

            if (completeCancel)
            {
                Rect = _dragStartedRect;
            }

            FinishModification(completeCancel);
        }

        private Point _editorCenter;
        private Vector _rotateStartVector;

        private void Swap(ref double a, ref double b)
        {
            double tmp = a;
            a = b;
            b = tmp;
        }

        /// <summary>
        /// Reference visual for rotation math: ParentContainer when it is a Visual, otherwise the
        /// hosting window.
        /// </summary>
        private Visual GetRelativeParent()
        {
            Visual parent = ParentContainer as Visual;
            if (parent == null)
            {
                parent = Window.GetWindow(this);
            }
            return parent;
        }

        private void Rotate_DragStarted(ShapeEditorThumb sender, double x, double y)
        {
            // Records the editor center in the reference visual's coordinates and the vector from
            // it to the press point; every later drag point is measured against this vector.
            if (StartModification())
            {
                double w = this.Width, h = this.Height;
                _editorCenter = new Point(w / 2, h / 2);
                _editorCenter = TransformToVisual(GetRelativeParent()).Transform(_editorCenter);

                Point start = new Point(x, y);
                _rotateStartVector = Point.Subtract(start, _editorCenter);
                _startAngle = _rotateTransform.Angle;
            }
        }

        /// <summary>
        /// Vector.AngleBetween gives the signed sweep in degrees from the start vector to the
        /// current one. Example: start angle 10 and a sweep of 33.6 give 43.6, rounded to 44, which
        /// SnapRotation may then move onto 45.
        /// </summary>
        private void Rotate_Drag(ShapeEditorThumb sender, double x, double y)
        {
            OnPreModify();

            var point = new Point(x, y);

            Vector vector = Point.Subtract(point, _editorCenter);
            var angle = Vector.AngleBetween(_rotateStartVector, vector);
            var rotation = Math.Round(_startAngle + angle, 0);
            rotation = SnapRotation(rotation);

            Rotation = rotation;

            InvalidateMeasure();

            OnPostModify();
        }

        /// <summary>
        /// Pulls an angle onto a nearby multiple of 45. The normalized angle plus 3, modulo 45, is
        /// compared with 6; if smaller, the raw angle shifts by 3 minus that remainder. A
        /// normalized 42 gives remainder 0 and moves up 3; 47 gives 5 and moves back 2; both land
        /// on 45. A normalized 48 gives 6 and is returned unchanged.
        /// </summary>
        private double SnapRotation(double angle)
        {
            double tolerance = angle;


            var normTolerance = (angle.NormalizeAngle() + RotationSnapTolerance) % 45;
            if (normTolerance < 2 * RotationSnapTolerance)
            {
                tolerance = angle - normTolerance + RotationSnapTolerance;
                return tolerance;
            }
            return angle;
        }

        private void Rotate_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (e.Canceled)
            {
                // Restoring through the Rotation property lets its callback reset both the forward
                // and inverse transforms.
                Rotation = _startAngle;
                InvalidateMeasure();
            }
            else
            {
                // Keeps the inverse rotation used by resize steps in line with the final angle.
                _reverseRotationTransform.Angle = -_rotateTransform.Angle;
            }
            FinishModification(e.Canceled);
        }

        private void InlineMoveDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Ends an inline move. The flag is cleared first so the restoring Rect assignment
            // below is not coerced into the cursor rect. Rect and rotation always return to their
            // pre-drag values because the move is carried by InlineTextPosition; cancel also
            // restores the text position, while success runs CompleteEditCommand.
            _inInlineDrag = false;
            if (EndInlineDragCommand != null)
            {
                EndInlineDragCommand.Execute(this);
            }

            Rect = _rectBeforeInlineMove;
            Rotation = _rotationBeforeMove;
            RefreshControlsVisibility();
            if (e.Canceled)
            {
                InlineTextPosition = _inlineTextPosBeforeMove;
            }
            else
            {
                if (this.CompleteEditCommand != null)
                {
                    this.CompleteEditCommand.Execute(this);
                }

                this.BringIntoView();
            }
        }

        private void InlineMoveDrag(object sender, double x, double y)
        {
            // Maps a drag point to an inline cursor position. x and y are converted from window
            // coordinates into this editor's space, and mirrored axes are reflected: with FlipX
            // and Width 80 a local x of 30 becomes 50.
            Point topLeft = new Point(x, y);
            topLeft = Window.GetWindow(this).TransformToVisual(this).Transform(topLeft);
            if (FlipX)
            {
                topLeft.X = Width - topLeft.X;
            }
            if (FlipY)
            {
                topLeft.Y = Height - topLeft.Y;
            }
            int textPos;
            // _inlineCursorRect is set before Rect so the coercion callback returns this new
            // value.
            _inlineCursorRect = InlinePositioner.InlinePositionForPoint(topLeft, out textPos);
            Rect = _inlineCursorRect;
            InlineTextPosition = textPos;
        }

        private void InlineMoveDragStarted(object sender, double x, double y)
        {
            // The inline flag is set before anything else so every Rect assignment from here on is
            // coerced; then rect, text position and rotation are saved, rotation is zeroed, the
            // thumbs are hidden, and the editor jumps to the press point at once.
            _inInlineDrag = true;
            if (BeginInlineDragCommand != null)
            {
                BeginInlineDragCommand.Execute(this);
            }
            _rectBeforeInlineMove = Rect;
            _inlineTextPosBeforeMove = InlineTextPosition;
            _rotationBeforeMove = Rotation;
            Rotation = 0;
            RefreshControlsVisibility();
            InlineMoveDrag(sender, x, y);
        }

        private void RefreshControlsVisibility()
        {
            if (SizeTopLeft == null)
            {
                return;
            }

            // Hidden rather than Collapsed keeps the thumbs' layout slots. During an inline drag
            // all thumbs and the frame hide and only the cursor frame shows; read-only also hides
            // the thumbs; the rotation thumb additionally needs AllowRotation.
            bool isDragging = _inInlineDrag;
            bool is_visible = !isDragging && !IsReadOnly;
            Visibility vis = is_visible ? Visibility.Visible : Visibility.Hidden;
            Visibility vis2 = is_visible && AllowRotation ? Visibility.Visible : Visibility.Hidden;
            // A line shape edits its two end points through the top-left and bottom-right corners
            // only; MoveThumb visibility is left untouched in this branch.
            if (IsLineShape)
            {
                SizeTopLeft.Visibility = vis;
                SizeTopRight.Visibility = Visibility.Hidden;
                SizeBottomLeft.Visibility = Visibility.Hidden;
                SizeBottomRight.Visibility = vis;

                SizeTop.Visibility = Visibility.Hidden;
                SizeRight.Visibility = Visibility.Hidden;
                SizeLeft.Visibility = Visibility.Hidden;
                SizeBottom.Visibility = Visibility.Hidden;

                Rotate.Visibility = Visibility.Hidden;

                Frame.Visibility = Visibility.Hidden;
                CursorFrame.Visibility = isDragging ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                SizeTopLeft.Visibility = vis;
                SizeTopRight.Visibility = vis;
                SizeBottomLeft.Visibility = vis;
                SizeBottomRight.Visibility = vis;

                SizeTop.Visibility = vis;
                SizeRight.Visibility = vis;
                SizeLeft.Visibility = vis;
                SizeBottom.Visibility = vis;

                Rotate.Visibility = vis2;

                Frame.Visibility = isDragging ? Visibility.Hidden : Visibility.Visible;
                CursorFrame.Visibility = isDragging ? Visibility.Visible : Visibility.Hidden;

                MoveThumb.Visibility = IsReadOnly ? Visibility.Hidden : Visibility.Visible;
            }
            // Per-point handler visibility follows the resize thumbs.
            HandlersVisibility = vis;
        }

        /// <summary>
        /// Assigns resize cursors that match each thumb's on-screen direction. directionCursors is
        /// true when exactly one of FlipX and FlipY is set, inverted again for a right-to-left
        /// parent; it decides which diagonal cursor comes first and whether the angle is negated
        /// before the cursors are placed in four slots 45 degrees apart.
        /// </summary>
        private void UpdateSizeCursors()
        {
            Cursor[] cursors = new Cursor[4];
            var rotation = this.Rotation;
            bool directionCursors = !(FlipX == FlipY);
            if (ParentContainer != null && (ParentContainer as FrameworkElement).FlowDirection == FlowDirection.RightToLeft)
                directionCursors = !directionCursors;
            if (!directionCursors) //revert cursors horizontal
                rotation = -rotation;
            rotation = rotation.NormalizeAngle();

            // Slot of the first diagonal: a normalized 0 gives (0 + 22.5) % 180 = 22.5, truncated
            // to 22, divided by 45 for slot 0; a normalized 270 gives 112.5, then 112 and slot 2.
            // The other three cursors fill the following slots, wrapping at 4.
            int idx = (int)((rotation + 22.5) % 180) / 45;
            cursors[idx] = directionCursors ? Cursors.SizeNESW : Cursors.SizeNWSE;

            ++idx;
            idx %= 4;
            cursors[idx] = Cursors.SizeNS;
            ++idx;
            idx %= 4;
            cursors[idx] = directionCursors ? Cursors.SizeNWSE : Cursors.SizeNESW;

            ++idx;
            idx %= 4;
            cursors[idx] = Cursors.SizeWE;

            ++idx;
            idx %= 4;

            if (SizeTopLeft != null)
            {
                // Slots 0 to 3 run top-left, top, top-right, right; the bottom and left thumbs
                // reuse them because a resize cursor is the same at both ends of an axis.
                SizeTopLeft.Cursor = cursors[0];
                SizeTop.Cursor = cursors[1];
                SizeTopRight.Cursor = cursors[2];
                SizeRight.Cursor = cursors[3];

                SizeBottomRight.Cursor = cursors[0];
                SizeBottom.Cursor = cursors[1];
                SizeBottomLeft.Cursor = cursors[2];
                SizeLeft.Cursor = cursors[3];
            }
        }

        private void ShapeEditorView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keyboard editing is attached only while visible, and focus is posted through the
            // dispatcher so it runs after the visibility change finishes. KeyDown and KeyUp both
            // go to OnEditorKey, which tells them apart by IsDown.
            if (this.IsVisible)
            {
                ImageContent.Visibility = IsPreviewAlwaysVisible ? Visibility.Visible : Visibility.Collapsed;
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(FocusEditor));
                this.BringIntoView();

                // Editor got visible, register to key events
                this.KeyDown += OnEditorKey;
                this.KeyUp += OnEditorKey;
            }
            else
            {
                // Editor got hidden, stop listening to keyboard
                this.KeyDown -= OnEditorKey;
                this.KeyUp -= OnEditorKey;
            }
        }

        private void OnEditorKey(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Back:
                case Key.Delete:
                    // Delete and Backspace run the standard delete editing command with this
                    // control as target, and mark the key handled only if a command binding
                    // accepts it.
                    if (e.IsDown && EditingCommands.Delete.CanExecute(null, this))
                    {
                        EditingCommands.Delete.Execute(null, this);
                        e.Handled = true;
                    }
                    break;

                case Key.Space:
                    // Space during a free move drops a copy, once per press, since auto-repeats
                    // and releases are ignored.
                    if (_inMoveDrag && DropACopyCommand != null && !e.IsRepeat && e.IsDown && DropACopyCommand.CanExecute(null))
                        DropACopyCommand.Execute(null);
                    break;

                case Key.Up:
                    HandleUpKey(e);
                    break;

                case Key.Down:
                    HandleDownKey(e);
                    break;

                case Key.Left:
                    HandleLeftKey(e);
                    break;

                case Key.Right:
                    HandleRightKey(e);
                    break;
                case Key.LeftShift:
                case Key.RightShift:
                    // Pressing or releasing Shift during a resize reruns a zero-length step, so
                    // DragThumb recomputes its result from the current keyboard modifiers without
                    // mouse movement.
                    if (_inResizeDrag)
                        this.ResizeThumb_DragDelta(null, 0, 0);
                    break;
            }
        }

        private bool BeginKeyboardModification()
        {
            // Arrow edits are allowed only with no mouse drag running, outside inline mode, and
            // when editable and enabled; success marks a keyboard modification that the key
            // release completes.
            if (!_inSizeModification && !_inResizeDrag && !_inMoveDrag &&
                !IsInline && !IsReadOnly && base.IsEnabled)
            {
                _isInKeyboardModification = true;
                return true;
            }

            return false;
        }

        bool FinishKeyboardModification()
        {
            // Runs CompleteEditCommand once for a pending keyboard modification and reports
            // whether it did, so the key-up handler knows to mark the event handled; the flag is
            // cleared either way.
            if (_isInKeyboardModification && this.CompleteEditCommand != null)
            {
                this.CompleteEditCommand.Execute(this);
                _isInKeyboardModification = false;
                return true;
            }
            _isInKeyboardModification = false;
            return false;
        }

        private void ChangeSize(double dx, double dy)
        {
            Point center, size;
            // Grows or shrinks around the center: width 100 plus 10 becomes 110, with 5 added on
            // each side. With a fixed-size preview each step is completed at once and a new
            // keyboard modification opened, so every step gets its own completion.
            LoadModifiers(out center, out size);

            size.X += dx;
            size.Y += dy;

            StoreModifiers(center, size, false, 0, 0);
            if (!IsPreviewResizeable)
            {
                FinishKeyboardModification();
                BeginKeyboardModification();
            }
        }

        private void ChangePosition(double dx, double dy)
        {
            // Shifts the center only, along screen axes, whatever the rotation.
            Point center, size;
            LoadModifiers(out center, out size);

            center.X += dx;
            center.Y += dy;

            StoreModifiers(center, size, false, 0, 0);
        }

        private double CalcKeyboardMoveStep(bool isRepeat)
        {
            // A held key moves 5 units per auto-repeat instead of 1.
            return KeyboardMoveStep * (isRepeat ? 5 : 1);
        }

        private void HandleUpKey(KeyEventArgs e)
        {
            // Up moves up by the step, or grows both dimensions with Alt; the release completes
            // the keyboard modification. The other arrow handlers follow the same pattern.
            if (e.IsDown)
            {
                if (BeginKeyboardModification())
                {
                    e.Handled = true;
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                    {
                        ChangeSize(KeyboardResizeStep, KeyboardResizeStep);
                    }
                    else
                    {
                        ChangePosition(0, -CalcKeyboardMoveStep(e.IsRepeat));
                    }
                }
            }
            else
            {
                if (FinishKeyboardModification())
                {
                    e.Handled = true;
                }
            }
        }

        private void HandleRightKey(KeyEventArgs e)
        {
            if (e.IsDown)
            {
                if (BeginKeyboardModification())
                {
                    e.Handled = true;
                    // Right grows both dimensions under Alt, like Up.
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                    {
                        ChangeSize(KeyboardResizeStep, KeyboardResizeStep);
                    }
                    else
                    {
                        ChangePosition(CalcKeyboardMoveStep(e.IsRepeat), 0);
                    }
                }
            }
            else
            {
                if (FinishKeyboardModification())
                {
                    e.Handled = true;
                }
            }

        }

        private void HandleLeftKey(KeyEventArgs e)
        {
            if (e.IsDown)
            {
                if (BeginKeyboardModification())
                {
                    e.Handled = true;
                    // Left and Down shrink both dimensions under Alt.
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                    {
                        ChangeSize(-KeyboardResizeStep, -KeyboardResizeStep);
                    }
                    else
                    {
                        ChangePosition(-CalcKeyboardMoveStep(e.IsRepeat), 0);
                    }
                }
            }
            else
            {
                if (FinishKeyboardModification())
                {
                    e.Handled = true;
                }
            }
        }

        private void HandleDownKey(KeyEventArgs e)
        {
            if (e.IsDown)
            {
                if (BeginKeyboardModification())
                {
                    e.Handled = true;
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                    {
                        ChangeSize(-KeyboardResizeStep, -KeyboardResizeStep);
                    }
                    else
                    {
                        ChangePosition(0, CalcKeyboardMoveStep(e.IsRepeat));
                    }
                }
            }
            else
            {
                if (FinishKeyboardModification())
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handler point during a handler drag, seeded from the model at drag start and advanced by
        /// each delta.
        /// </summary>
        private Point _currentHandlerPosition;

        private void Handler_AbsoluteDragDelta(ShapeEditorThumb sender, double x, double y)
        {
            // Rotates the screen delta by the negative rotation into the shape's axes, reverses it
            // on mirrored axes, accumulates it and writes the result to the handler's point.
            // Example: with Rotation 90, a delta of (0, 10) becomes about (10, 0), so the point
            // moves 10 along the shape's x axis.
            var handler = sender.DataContext as IPointViewModel;
            if (handler != null)
            {
                Point delta = RotatePoint(new Point(x, y), new Point(0, 0), -Rotation);
                if (FlipX)
                    _currentHandlerPosition.X -= delta.X;
                else
                    _currentHandlerPosition.X += delta.X;
                if (FlipY)
                    _currentHandlerPosition.Y -= delta.Y;
                else
                    _currentHandlerPosition.Y += delta.Y;
                handler.Point = _currentHandlerPosition;
            }
        }

        private void Handler_AbsoluteDragStarted(ShapeEditorThumb sender, double x, double y)
        {
            // Does nothing unless HandlerDragStarted has a listener; otherwise marks the drag and
            // seeds the running point from the model.
            if (HandlerDragStarted != null)
            {
                this.IsDragStarted = true;
                var handler = sender.DataContext as IPointViewModel;
                if (handler != null)
                {
                    _currentHandlerPosition = handler.Point;
                    HandlerDragStarted(handler);
                }
            }
        }

        private void Handler_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Clears the drag flag and reports the handler only when HandlerDragCompleted has a
            // listener.
            if (HandlerDragCompleted != null)
            {
                this.IsDragStarted = false;
                var handlerThumb = sender as ShapeEditorThumb;
                if (handlerThumb != null)
                {
                    var handler = handlerThumb.DataContext as IPointViewModel;
                    if (handler != null)
                    {
                        HandlerDragCompleted(handler);
                    }
                }
            }
        }
        /// <summary>
        /// Shared by every instance; OnApplyTemplate passes it to CursorUtils.EnsureCursor for the
        /// rotation thumb.
        /// </summary>
        private static Cursor _rotateCursor = null;
        /// <summary>
        /// Dispatcher target used to take focus after the editor becomes visible.
        /// </summary>
        private void FocusEditor()
        {
            Focus();
        }

        /// <summary>
        /// True while a mouse modification or handler drag runs.
        /// </summary>
        public static readonly DependencyProperty IsDragStartedProperty =
            DependencyProperty.Register("IsDragStarted", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public bool IsDragStarted
        {
            get { return (bool)(GetValue(IsDragStartedProperty)); }
            set { SetValue(IsDragStartedProperty, value); }
        }

        /// <summary>
        /// Hides the thumbs through RefreshControlsVisibility and blocks arrow-key edits in
        /// BeginKeyboardModification.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                OnIsReadOnlyChanged));

        public bool IsReadOnly
        {
            get { return (bool)(GetValue(IsReadOnlyProperty)); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gates whether FlipX and FlipY reach the scale transform; it defaults to false, so no
        /// mirroring is shown until it is set.
        /// </summary>
        public static readonly DependencyProperty CanFlipProperty =
            DependencyProperty.Register("CanFlip", typeof(bool), typeof(ShapeEditorView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                OnIsCanFlipChanged));

        public bool CanFlip
        {
            get { return (bool)(GetValue(CanFlipProperty)); }
            set { SetValue(CanFlipProperty, value); }
        }
    }
}
