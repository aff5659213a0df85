/*
 * Builds and positions the WPF editing decorations for one selected shape. These are a selection
 * frame thumb, eight resize thumbs, a rotation thumb with a link line, adjustment and text
 * handles, chart-element frames, markers and resizers, and an optional caller-supplied control
 * kept beside the frame. All of them live on the editor's ShapeSelectionLayer canvas, and Draw
 * converts the view model's selection frame and transform into UI pixels and moves each element
 * there. Drag events from every thumb pass through the shared DragStart/DragDelta state into
 * MouseDown, MouseMove and MouseUp, which turn the drag into adjustment, resize, move or rotate
 * calls on the view model between Parent.BeginChangingShape and CommitChangingShape. The
 * constructor attaches the fixed thumbs, and Remove detaches them and unsubscribes from
 * application mode changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DocumentLibrary;
using QuareFen.Logging;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Controls;
using MiraLor.Utils;
using RectF = DocumentLibrary.RectF;

namespace TextEditing
{
    public class ShapeSelection
    {
        private const string TAG = "ShapeSelection";

        /// <summary>
        /// Before and After put the external control outside the frame's left or right edge; Left,
        /// Right and Center align it within the frame's horizontal extent. AdjustPosition may swap
        /// Before and After for a single draw when the preferred side does not fit in the editor.
        /// </summary>
        public enum HorizontalControlAlignment : int
        {
            Before = 0,
            Left = 1,
            Center = 2,
            Right = 3,
            After = 4
        }

        /// <summary>
        /// Above and Below put the external control outside the frame's top or bottom edge; Top,
        /// Bottom and Center align it within the frame's vertical extent. AdjustPosition may swap
        /// Above and Below for a single draw when the preferred side does not fit.
        /// </summary>
        public enum VerticalControlAlignment : int
        {
            Above = 0,
            Top = 1,
            Center = 2,
            Bottom = 3,
            Below = 4
        }

        /// <summary>
        /// Receives the alignment AdjustPosition actually chose, after any side switch and before
        /// the control is moved. It is not called when AdjustPosition gives up because neither side
        /// fits, nor for inside-frame placement.
        /// </summary>
        public interface IPositionListener
        {
            public void OnPositionChanged(HorizontalControlAlignment a_hAlign, VerticalControlAlignment a_vAlign);
        }

        /// <summary>
        /// Wraps one caller-supplied control that follows the selection frame, holding its
        /// placement preferences and recomputing its canvas position each time the owning selection
        /// draws.
        /// </summary>
        class ExternalControl
        {
            private ShapeSelection parent;
            private Control control;
            private IPositionListener listener;
            /// <summary>
            /// Preferred horizontal placement; AdjustPosition works on a local copy, so a switch
            /// made for one draw never changes this field and the next draw starts from the
            /// preference again.
            /// </summary>
            private HorizontalControlAlignment hAlign;
            private VerticalControlAlignment vAlign;
            /// <summary>
            /// Gap in UI pixels between control and frame edge: added away from the frame for
            /// outside alignments and measured inward for inside ones; Center ignores it.
            /// </summary>
            private int xOffset;
            private int yOffset;
            /// <summary>
            /// When set, the control may flip to the opposite outside side if it would cross the
            /// editor's right/left (hSwitch) or bottom/top (vSwitch) edge.
            /// </summary>
            private bool hSwitch;
            private bool vSwitch;
            /// <summary>
            /// When set, the coordinate along the other axis is clamped to at least zero: hMove
            /// clamps x while the control sits Above or Below, vMove clamps y while it sits Before
            /// or After.
            /// </summary>
            private bool hMove;
            private bool vMove;
            /// <summary>
            /// When set, every alignment is treated as inside the frame and AdjustPositionInside
            /// does the placement.
            /// </summary>
            private bool showInsideFrame;
            /// <summary>
            /// Width used while the control reports no ActualWidth yet, for example before its
            /// first layout pass; height has no such fallback and stays zero in that case.
            /// </summary>
            private const double defaultWidth = 27;

            public ExternalControl(ShapeSelection a_parent, Control a_ctrl, IPositionListener a_listener, HorizontalControlAlignment a_hAlign = HorizontalControlAlignment.After, VerticalControlAlignment a_vAlign = VerticalControlAlignment.Top, int a_xOffset = 0, int a_yOffset = 0, bool a_hSwitch = true, bool a_vSwitch = true, bool a_hMove = true, bool a_vMove = true, bool a_showInsideFrame = false)
            {
                parent = a_parent;
                control = a_ctrl;
                listener = a_listener;
                hAlign = a_hAlign;
                vAlign = a_vAlign;
                xOffset = a_xOffset;
                yOffset = a_yOffset;
                hSwitch = a_hSwitch;
                vSwitch = a_vSwitch;
                hMove = a_hMove;
                vMove = a_vMove;
                showInsideFrame = a_showInsideFrame;
            }

            public object DataContext => control?.DataContext;

            public void SetOpacity(double opacity)
            {
                control.Opacity = opacity;
            }

            public void SetVisibility(Visibility visibility)
            {
                control.Visibility = visibility;
            }

            public void AddToEditor()
            {
                parent.AddToEditor(control);
            }

            public void RemoveFromEditor()
            {
                parent.RemoveFromEditor(control);
            }

            /// <summary>
            /// Places the control inside the frame, mapping After to Right, Before to Left, Below
            /// to Bottom and Above to Top. Offsets count inward from the chosen edge. Example:
            /// frame Left 100, Right 300, width 27, offs.x 5 with After gives x = 300 - 27 - 5 =
            /// 268. The control is always made visible and the listener is not notified.
            /// </summary>
            public void AdjustPositionInside(Rect frame, PointF offs)
            {
                double actualControlWidth = control.ActualWidth;
                double actualControlHeight = control.ActualHeight;
                // A control that has not been measured yet gets the default width so right and
                // centre alignment still leave room for it.
                if (actualControlWidth <= 0)
                {
                    actualControlWidth = defaultWidth;
                }

                PointF pos = new PointF();
                switch (hAlign)
                {
                    case HorizontalControlAlignment.Right:
                    case HorizontalControlAlignment.After:
                        pos.x = (float)(frame.Right - actualControlWidth - offs.x);
                        break;
                    case HorizontalControlAlignment.Before:
                    case HorizontalControlAlignment.Left:
                        pos.x = (float)(frame.Left + offs.x);
                        break;
                    case HorizontalControlAlignment.Center:
                        pos.x = (float)((frame.Left + frame.Right - actualControlWidth) / 2.0);
                        break;
                }

                switch (vAlign)
                {
                    case VerticalControlAlignment.Bottom:
                    case VerticalControlAlignment.Below:
                        pos.y = (float)(frame.Bottom - actualControlHeight - offs.y);
                        break;
                    case VerticalControlAlignment.Above:
                    case VerticalControlAlignment.Top:
                        pos.y = (float)(frame.Top + offs.y);
                        break;
                    case VerticalControlAlignment.Center:
                        pos.y = (float)((frame.Top + frame.Bottom - actualControlHeight) / 2.0);
                        break;
                }

                control.Visibility = Visibility.Visible;
                Canvas.SetLeft(control, pos.x);
                Canvas.SetTop(control, pos.y);
            }

            /// <summary>
            /// Converts the model-space frame to canvas pixels, then either hands off to
            /// AdjustPositionInside or places the control on its preferred outside or inside side.
            /// The side may switch so the control stays within the editor's ActualWidth and
            /// ActualHeight. When no side fits the method returns early, leaving the control where
            /// and as visible as it was.
            /// </summary>
            public void AdjustPosition(DocumentLibrary.RectF frame, DocumentLibrary.Matrix3 transform)
            {
                PointF offs = new PointF((float)xOffset, (float)yOffset);
                Rect uiFrame = parent.ShapeToUI(transform, frame);
                if (showInsideFrame)
                {
                    // A frame with no area is given the editor's size; only Size changes, so the
                    // frame's transformed corner stays as the location.
                    if (uiFrame.Width <= 0 || uiFrame.Height <= 0)
                    {
                        uiFrame.Size = new Size(parent.Parent.ActualWidth, parent.Parent.ActualHeight);
                    }
                    AdjustPositionInside(uiFrame, offs);
                    return;
                }
                double actualControlWidth = control.ActualWidth;
                double actualControlHeight = control.ActualHeight;
                if (actualControlWidth <= 0)
                {
                    actualControlWidth = defaultWidth;
                }
                // Local copies shadow the fields so that side switches apply only to this draw.
                HorizontalControlAlignment hAlign = this.hAlign;
                VerticalControlAlignment vAlign = this.vAlign;

                if (hSwitch)
                {
                    // After would overflow the right edge, so Before is tried. Example: editor 800
                    // wide, frame Right 780, control 27 wide, offset 0: 780 + 27 >= 800, so Before
                    // is tried.
                    if (hAlign == HorizontalControlAlignment.After
                        && uiFrame.Right + actualControlWidth + offs.x
                        >= parent.Parent.ActualWidth)
                    {
                        hAlign = HorizontalControlAlignment.Before;
                    }
                    // Before would overflow the left edge too. After is used only when Before was
                    // the preference (not the result of the switch above) and After fits;
                    // otherwise neither side fits and the control is left untouched.
                    if (hAlign == HorizontalControlAlignment.Before
                        && uiFrame.Left - actualControlWidth - offs.x
                        <= 0)
                    {
                        if (hAlign == this.hAlign
                            && uiFrame.Right + actualControlWidth + offs.x
                            < parent.Parent.ActualWidth)
                        {
                            hAlign = HorizontalControlAlignment.After;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                // Same switching for the vertical axis: Below falls back to Above, and Above falls
                // back to Below only when Above was the preference; otherwise the method returns.
                if (vSwitch)
                {
                    if (vAlign == VerticalControlAlignment.Below
                        && uiFrame.Bottom + actualControlHeight + offs.y
                        >= parent.Parent.ActualHeight)
                    {
                        vAlign = VerticalControlAlignment.Above;
                    }
                    if (vAlign == VerticalControlAlignment.Above
                        && uiFrame.Top - actualControlHeight - offs.y
                        <= 0)
                    {
                        if (vAlign == this.vAlign
                            && uiFrame.Bottom + actualControlHeight + offs.y
                            < parent.Parent.ActualHeight)
                        {
                            vAlign = VerticalControlAlignment.Below;
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                // The listener hears the final alignment before the visibility check below, so it
                // is told even when the control is then hidden because the frame is off-screen.
                listener?.OnPositionChanged(hAlign, vAlign);

                PointF pos = new PointF();
                // Outside alignments put the control's near edge offs.x beyond the frame; inside
                // alignments keep it offs.x in from the edge. Example: frame Left 100, control 27
                // wide, offset 4: Before gives 100 - 4 - 27 = 69, Left gives 104.
                switch (hAlign)
                {
                    case HorizontalControlAlignment.Right:
                        pos.x = (float)(uiFrame.Right - offs.x - actualControlWidth);
                        break;
                    case HorizontalControlAlignment.After:
                        pos.x = (float)(uiFrame.Right + offs.x);
                        break;
                    case HorizontalControlAlignment.Left:
                        pos.x = (float)(uiFrame.Left + offs.x);
                        break;
                    case HorizontalControlAlignment.Before:
                        pos.x = (float)(uiFrame.Left - offs.x - actualControlWidth);
                        break;
                    case HorizontalControlAlignment.Center:
                        pos.x = (float)((uiFrame.Left + uiFrame.Right - actualControlWidth) / 2.0);
                        break;
                }

                switch (vAlign)
                {
                    case VerticalControlAlignment.Bottom:
                        pos.y = (float)(uiFrame.Bottom - offs.y - actualControlHeight);
                        break;
                    case VerticalControlAlignment.Below:
                        pos.y = (float)(uiFrame.Bottom + offs.y);
                        break;
                    case VerticalControlAlignment.Top:
                        pos.y = (float)(uiFrame.Top + offs.y);
                        break;
                    case VerticalControlAlignment.Above:
                        pos.y = (float)(uiFrame.Top - offs.y - actualControlHeight);
                        break;
                    case VerticalControlAlignment.Center:
                        pos.y = (float)((uiFrame.Top + uiFrame.Bottom - actualControlHeight) / 2.0);
                        break;
                }

                // Only the canvas origin side is clamped; a control pushed past the right or
                // bottom edge is not pulled back.
                if (hMove)
                {
                    if (vAlign == VerticalControlAlignment.Above || vAlign == VerticalControlAlignment.Below)
                    {
                        pos.x = Math.Max(0, pos.x);
                    }
                }
                if (vMove)
                {
                    if (hAlign == HorizontalControlAlignment.Before || hAlign == HorizontalControlAlignment.After)
                    {
                        pos.y = Math.Max(0, pos.y);
                    }
                }

                // When the frame lies wholly outside the editor area the control is hidden and the
                // computed position is discarded.
                if (uiFrame.Right < 0 || uiFrame.Bottom < 0 
                    || parent.Parent.ActualWidth < uiFrame.Left
                    || parent.Parent.ActualHeight < uiFrame.Top)
                {
                    control.Visibility = Visibility.Hidden;
                }
                else
                {
                    control.Visibility = Visibility.Visible;
                    Canvas.SetLeft(control, pos.x);
                    Canvas.SetTop(control, pos.y);
                }
            }
        }

        /// <summary>
        /// Relative anchor of each resize handle as fractions of frame width and height, clockwise
        /// from top-left. The same index picks the shape resizer thumb, its entry in
        /// RESIZER_CURSORS, CROP_CURSORS and AUTOMATION_IDS, and the anchor MouseMove passes to
        /// ResizeShape, so these arrays must keep this order and length of eight.
        /// </summary>
        private static readonly Point[] ResizerIndexes = {
            new Point(0, 0),    //TOP-LEFT
            new Point(0.5, 0), //TOP
            new Point(1, 0),    //TOP_RIGHT
            new Point(1, 0.5),  //RIGHT
            new Point(1, 1),    //BOTTOM_RIGHT
            new Point(0.5, 1), //BOTTOM
            new Point(0, 1),    //BOTTOM_LEFT
            new Point(0, 0.5)  //LEFT
        };

        /// <summary>
        /// Canvas point where the current drag began; null when no drag is in progress.
        /// </summary>
        private Point? dragStart = null;
        /// <summary>
        /// The drag start converted to model coordinates; MouseMove measures every offset against
        /// it.
        /// </summary>
        protected Point DragStartInModel { get; set; }

        /// <summary>
        /// Setting this also refreshes DragStartInModel through the editor's current UIToModel
        /// transform; clearing it resets the model point to (0,0).
        /// </summary>
        private Point? DragStart
        {
            get => dragStart;
            set
            {
                dragStart = value;
                DragStartInModel = (value == null) ? new Point() : Parent.UIToModel.Transform(value.Value);
            }
        }

        /// <summary>
        /// Running sum of the per-event deltas reported since the drag started; reset to (0,0) when
        /// a drag starts.
        /// </summary>
        private Point? DragDelta = null;

        /// <summary>
        /// Position of this shape in the view model's selection; -1 is treated in this class as the
        /// shape not being selected directly, as IsShapeGroup and DrawChartSelection check.
        /// </summary>
        private int SelectionIndex => ViewModel.SelectionIndex(ShapeId);

        /// <summary>
        /// Adjustment handle thumbs, in the same order as ViewModel.GetAdjustmentHandles, so
        /// MouseMove can pass a thumb's list index straight to ApplyAdjustmentHandle.
        /// </summary>
        private readonly List<FrameworkElement> Handles = new List<FrameworkElement>();
        /// <summary>
        /// Text adjustment handle thumbs, ordered like ViewModel.GetTextAdjustmentHandles for the
        /// same index mapping.
        /// </summary>
        private readonly List<FrameworkElement> TextHandles = new List<FrameworkElement>();
        /// <summary>
        /// Shared DataContext of all eight shape resizers; carries their opacity and the
        /// crop-picture mode flag.
        /// </summary>
        private readonly ResizingThumbViewModel ResizingThumbVM = new ResizingThumbViewModel();
        /// <summary>
        /// Eight resize thumbs, one per ResizerIndexes entry, each with a style named after its
        /// index so corners and edges can look different.
        /// </summary>
        private readonly ThumbWithRightTap[] ShapeResizers = Enumerable.Range(0, ResizerIndexes.Length).Select((int i) => new ThumbWithRightTap
        {
            Style = GetStyle($"ShapeResizerStyle{i}"),
        }).ToArray();

        /// <summary>
        /// Resizers for a resizable chart element; created only when such an element is selected
        /// and positioned with the same eight anchors.
        /// </summary>
        private readonly List<FrameworkElement> ElementResizers = new List<FrameworkElement>();

        /// <summary>
        /// Cursors and styles below are loaded on first use rather than at type initialisation.
        /// </summary>
        private static readonly Lazy<Cursor> HANDLE_CURSOR = new Lazy<Cursor>(() => MiraLor.Utils.TextEditingExtensions.CreateCursor("AdjustmentHandle.cur"));
        private static readonly Lazy<Style> HANDLE_STYLE = new Lazy<Style>(() => GetStyle("ShapeFeatureHandleStyle"));
        private static readonly Lazy<Style> TEXT_HANDLE_STYLE = new Lazy<Style>(() => GetStyle("ShapeTextFeatureHandleStyle"));
        private static readonly Lazy<Style> ELEMENT_RESIZER_STYLE = new Lazy<Style>(() => GetStyle("ElementResizerStyle"));

        /// <summary>
        /// Brush for the rotator link line, looked up once while the type is initialised.
        /// </summary>
        public static readonly Brush RESIZE_FILL = Application.Current.FindResource("ShapeEditFrameFillBrush") as Brush;

        /// <summary>
        /// Ordered like ResizerIndexes. The second half repeats the first, so entries i and i + 4
        /// share an axis and shifting an index by one turns the cursor by 45 degrees, which
        /// DrawResizers relies on.
        /// </summary>
        private static readonly Cursor[] RESIZER_CURSORS =
        {
            Cursors.SizeNWSE,
            Cursors.SizeNS,
            Cursors.SizeNESW,
            Cursors.SizeWE,
            Cursors.SizeNWSE,
            Cursors.SizeNS,
            Cursors.SizeNESW,
            Cursors.SizeWE,
        };

        /// <summary>
        /// Crop cursors in the same clockwise order, one per direction; shifting an index by two
        /// turns the cursor by 90 degrees.
        /// </summary>
        private static readonly Lazy<Cursor[]> CROP_CURSORS = new Lazy<Cursor[]>(() => new Cursor[]
            {
                MiraLor.Utils.TextEditingExtensions.CreateCursor("CropNW.cur"),
                MiraLor.Utils.TextEditingExtensions.CreateCursor("CropN.cur"),
                MiraLor.Utils.TextEditingExtensions.CreateCursor("CropNE.cur"),
                MiraLor.Utils.TextEditingExtensions.CreateCursor("CropE.cur"),
                MiraLor.Utils.TextEditingExtensions.CreateCursor("CropSE.cur"),
                MiraLor.Utils.TextEditingExtensions.CreateCursor("CropS.cur"),
                MiraLor.Utils.TextEditingExtensions.CreateCursor("CropSW.cur"),
                MiraLor.Utils.TextEditingExtensions.CreateCursor("CropW.cur"),
            }
        );

        /// <summary>
        /// Ordered like ResizerIndexes; the constructor sets each as AutomationId and Name of the
        /// matching resizer.
        /// </summary>
        private static readonly string[] AUTOMATION_IDS = {
            "ShapeResizerTopLeftHandle",
            "ShapeResizerTopHandle",
            "ShapeResizerTopRightHandle",
            "ShapeResizerRightHandle",
            "ShapeResizerBottomRightHandle",
            "ShapeResizerBottomHandle",
            "ShapeResizerBottomLeftHandle",
            "ShapeResizerLeftHandle"
        };

        /// <summary>
        /// Cursor shown on a crop resizer while it is being dragged; MouseDown sets it and drag
        /// completion restores the previous one.
        /// </summary>
        private static readonly Lazy<Cursor> CROP_RESIZE_DRAG_CURSOR =
            new Lazy<Cursor>(() => MiraLor.Utils.TextEditingExtensions.CreateCursor("CropDrag.cur"));

        /// <summary>
        /// Thickness of the rotator link line in pixels.
        /// </summary>
        public static readonly int SELECTION_FRAME_STROKE_THICKNESS = 1;
        /// <summary>
        /// Rotation thumb; its cursor reads ROTATOR_CURSOR, which is ready because static fields
        /// are initialised before any instance exists.
        /// </summary>
        private readonly ThumbWithRightTap RotatorFrameThumb = new ThumbWithRightTap
        {
            Style = GetStyle("RotatorFrameThumbStyle"),
            Name = "RotatorFrameThumb",
            Cursor = ROTATOR_CURSOR.Value
        };
        /// <summary>
        /// Line from the top-centre resizer towards the rotator; not hit-testable so it never takes
        /// a drag meant for the thumbs beneath.
        /// </summary>
        private readonly Line RotatorLink = new Line
        {
            Stroke = RESIZE_FILL,
            StrokeThickness = SELECTION_FRAME_STROKE_THICKNESS,
            IsHitTestVisible = false
        };
        private static readonly Lazy<Cursor> ROTATOR_CURSOR = new Lazy<Cursor>(() => MiraLor.Utils.TextEditingExtensions.CreateCursor("RotationHandle.cur"));

        /// <summary>
        /// Data context of the frame thumb, holding the frame polygon points, dash pattern and
        /// opacity. Draw skips frame, handles, resizers and rotator while its Opacity is 0.
        /// </summary>
        private readonly ShapeRectangleViewModel ResizingFrameVM = new ShapeRectangleViewModel();
        /// <summary>
        /// Outline thumb; dragging it moves the selected shape.
        /// </summary>
        private readonly ThumbWithRightTap ResizingFrameThumb = new ThumbWithRightTap
        {
            Style = GetStyle("ShapeSelectionFrameStyle"),
            Name = "ResizingFrameThumb",
            Cursor = RESIZE_CURSOR.Value
        };
        public static readonly Lazy<Cursor> RESIZE_CURSOR = new Lazy<Cursor>(() => MiraLor.Utils.TextEditingExtensions.CreateCursor("MoveSelection.cur"));

        /// <summary>
        /// Merges the selection styles into application resources. A failure is only logged, after
        /// which GetStyle returns null and elements stay unstyled.
        /// </summary>
        static ShapeSelection()
        {
            try
            {
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/OfficeSuite;component/shapeselectionstyles.xaml", UriKind.Absolute)
                });
            }
            catch (Exception e)
            {
                string message = "Could not load needed resources: " + e.StackTrace + ".";
                Log.WriteError(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, message);
            }
        }

        /// <summary>
        /// FindResource throws when the key is missing; that case is logged and null returned. A
        /// resource that exists but is not a Style also yields null through the as cast.
        /// </summary>
        private static Style GetStyle(string name)
        {
            try
            {
                var result = Application.Current.FindResource(name) as Style;
                return result;
            }
            catch
            {
                Log.WriteError(TAG, $"Could not find style {name}");
                return null;
            }
        }

        /// <summary>
        /// The fixed thumbs that take drags: the frame, the rotator and the eight resizers. Concat
        /// is deferred, so the sequence is re-read on each enumeration.
        /// </summary>
        private readonly IEnumerable<ThumbWithRightTap> MouseEditShapes;
        /// <summary>
        /// Everything added to the layer at construction: the link line plus all fixed thumbs.
        /// </summary>
        private readonly IEnumerable<UIElement> EditorShapes;
        /// <summary>
        /// Owning editor; supplies the layer, the UI/model transforms, the zoom and the
        /// begin/commit change calls.
        /// </summary>
        private readonly ShapeEditor Parent;

        public bool HasExternalControl => externalControl != null;
        public object ExternalDataContext => externalControl?.DataContext;
        /// <summary>
        /// Only one external control is kept; a second call, or a null control, is ignored rather
        /// than replacing it. The new control is put on the layer and Draw runs at once so it is
        /// positioned immediately.
        /// </summary>
        public void AddExternalControl(Control ctrl, IPositionListener listener, HorizontalControlAlignment a_hAlign = HorizontalControlAlignment.After, VerticalControlAlignment a_vAlign = VerticalControlAlignment.Top, int a_xOffset = 0, int a_yOffset = 0, bool a_hSwitch = true, bool a_vSwitch = true, bool a_hMove = true, bool a_vMove = true, bool a_showInsideFrame = false)
        {
            if (externalControl != null || ctrl == null)
            {
                return;
            }

            externalControl = new ExternalControl(this, ctrl, listener, a_hAlign, a_vAlign, a_xOffset, a_yOffset, a_hSwitch, a_vSwitch, a_hMove, a_vMove, a_showInsideFrame);
            externalControl.AddToEditor();
            Draw();
        }

        /// <summary>
        /// Takes the control off the layer and forgets it, so a different one can be added
        /// afterwards.
        /// </summary>
        public void RemoveExternalControl()
        {
            if (externalControl != null)
            {
                externalControl?.RemoveFromEditor();
                externalControl = null;
            }
        }

        /// <summary>
        /// Uses a 4-on, 4-off dash when the shape is part of a group without being selected itself,
        /// and a solid line otherwise.
        /// </summary>
        public void UpdateShapeBorders() 
        {
            ResizingFrameVM.DashArray = IsShapeGroup ? new DoubleCollection(new double[] { 4, 4 }) : null;
        }

        private bool IsViewMode => applicationMode.ViewMode.IsViewMode;

        /// <summary>
        /// In crop mode handles stay visible, so hiding does nothing.
        /// </summary>
        public void HideHandles() 
        {
            if (IsCrop)
            {
                return;
            }
            ChangeHandlesOpacity(0);
        }

        /// <summary>
        /// Draw follows because it does no positioning while the frame opacity is 0, so positions
        /// may be out of date after a hide.
        /// </summary>
        public void ShowHandles() 
        {
            ChangeHandlesOpacity(1);
            Draw();
        }

        /// <summary>
        /// Frame and external control fade only when the view model says decorations must hide.
        /// Resizers fade then, or whenever the shape is not a line or arrow. Rotator, link,
        /// adjustment and text handles, chart markers and element resizers always take the new
        /// opacity; chart frames are left as they are.
        /// </summary>
        private void ChangeHandlesOpacity(double opacity)
        {
            bool hideDecorations = ViewModel.MustHideDecorations(SelectionIndex);
            bool isLineOrArrow = IsLineOrArrow;
            if (hideDecorations)
            {
                ResizingFrameVM.Opacity = opacity;
                externalControl?.SetOpacity(opacity);
            }
            if (hideDecorations || !isLineOrArrow)
            {
                ResizingThumbVM.Opacity = opacity;
            }
            RotatorFrameThumb.Opacity = opacity;
            RotatorLink.Opacity = opacity;
            
            foreach (FrameworkElement fe in Handles.Concat(TextHandles))
            {
                fe.Opacity = opacity;
            }
            foreach (FrameworkElement fe in ChartMarkers)
            {
                fe.Opacity = opacity;
            }
            foreach (FrameworkElement fe in ElementResizers)
            {
                fe.Opacity = opacity;
            }
        }

        /// <summary>
        /// The rotator shows only outside crop mode, for a rotatable shape and outside view mode;
        /// the link line always shares its visibility.
        /// </summary>
        private void UpdateRotatorVisibility()
        {
            RotatorFrameThumb.Visibility = RotatorLink.Visibility = (!IsCrop && ViewModel.IsRotatable(ShapeId) && !IsViewMode).ToVisibility();
        }

        /// <summary>
        /// Only a change into or out of view mode affects which elements are shown.
        /// </summary>
        private void OnApplicationModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            if (e.OldMode.IsViewMode != e.NewMode.IsViewMode)
            {
                UpdateElementsVisibility();
            }
        }

        /// <summary>
        /// False when there is no view model.
        /// </summary>
        private bool IsLineOrArrow => ViewModel?.IsLineOrArrow(ShapeId) ?? false;

        /// <summary>
        /// Lines and arrows hide the frame and keep only resizers 0 and 4 (top-left and
        /// bottom-right); the other six also need a resizable shape. View mode hides all resizers,
        /// handles and the external control. The frame's visibility depends only on the line/arrow
        /// check, not on view mode.
        /// </summary>
        private void UpdateElementsVisibility()
        {
            bool isLineOrArrow = IsLineOrArrow;
            bool isShapeResizable = ViewModel.IsShapeResizable(ShapeId);
            ResizingFrameThumb.Visibility = (!isLineOrArrow).ToVisibility();
            foreach (int i in new int[] { 1, 2, 3, 5, 6, 7 })
            {
                ShapeResizers[i].Visibility = (isShapeResizable && !isLineOrArrow && !IsViewMode).ToVisibility();
            }
            foreach (int i in new int[] { 0, 4 })
            {
                ShapeResizers[i].Visibility = (isShapeResizable && !IsViewMode).ToVisibility();
            }
            UpdateRotatorVisibility();
            var visibility = (!IsViewMode).ToVisibility();
            foreach (FrameworkElement fe in Handles.Concat(TextHandles))
            {
                fe.Visibility = visibility;
            }
            externalControl?.SetVisibility(visibility);
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. Removing and re-adding each resizer moves it to
        /// the end of the layer's children, so with equal ZIndex it renders above elements added
        /// earlier. Draw runs only when leaving crop mode; the rotator is refreshed because crop
        /// mode hides it.
        /// </summary>
        public void ToggleCrop(bool crop)
        {
            if (crop != ResizingThumbVM.CropPictureMode)
            {
                ResizingThumbVM.CropPictureMode = crop;
                foreach (ThumbWithRightTap thumb in ShapeResizers)
                {
                    RemoveFromEditor(thumb);
                    AddToEditor(thumb);
                }
                if (!crop)
                {
                    Draw();
                }
                UpdateRotatorVisibility();
            }
        }

        protected virtual bool IsRotatable => ViewModel.IsRotatable(ShapeId);

        /// <summary>
        /// The constructor walks this array's length and indexes ShapeResizers with it, so an
        /// override must not list more than eight IDs.
        /// </summary>
        protected virtual string[] ResizerAutomationIds => AUTOMATION_IDS;

        /// <summary>
        /// Key passed to every view model query about this shape.
        /// </summary>
        public readonly ShapeIdType ShapeId;
        /// <summary>
        /// Null when no external control is attached.
        /// </summary>
        private ExternalControl externalControl;
        /// <summary>
        /// Frames and markers for the selected chart element, rebuilt by DrawChartSelection
        /// whenever their counts differ from the view model's.
        /// </summary>
        private readonly List<FrameworkElement> ChartFrames = new List<FrameworkElement>();
        private readonly List<FrameworkElement> ChartMarkers = new List<FrameworkElement>();

        private bool IsCrop => ViewModel.IsCrop;
        /// <summary>
        /// Cursor a crop resizer had before its drag, restored when the drag completes; null
        /// outside such a drag.
        /// </summary>
        private Cursor PreviousResizerCursor = null;
        private readonly IApplicationMode applicationMode;

        /// <summary>
        /// True when this shape is not in the selection itself (index -1) while the view model
        /// reports editing inside a shape group.
        /// </summary>
        public bool IsShapeGroup => SelectionIndex == -1 && ViewModel.IsInsideShapeGroup;

        /// <summary>
        /// Add runs before UpdateElementsVisibility so the thumbs are on the layer and wired for
        /// drags first. Adjustment handles are not created here; AddHandles does that and Draw
        /// positions them.
        /// </summary>
        public ShapeSelection(ShapeEditor parent, ShapeIdType shapeId, IApplicationMode applicationMode)
        {
            this.applicationMode = applicationMode;
            Parent = parent;
            ShapeId = shapeId;
            ResizingFrameThumb.DataContext = ResizingFrameVM;
            MouseEditShapes = new ThumbWithRightTap[]{
                    ResizingFrameThumb,
                    RotatorFrameThumb
            }.Concat(ShapeResizers);
            EditorShapes = new UIElement[]
            {
                RotatorLink
            }.Concat(MouseEditShapes);
            Add();
            UpdateElementsVisibility();
            foreach (ThumbWithRightTap thumb in ShapeResizers)
            {
                thumb.DataContext = ResizingThumbVM;
            }
            //Add a custom automation property for anchor brushes, so that they can be found during UI tests.
            for (int i = 0; i < ResizerAutomationIds.Length; i++)
            {
                ShapeResizers[i].SetValue(AutomationProperties.AutomationIdProperty, ResizerAutomationIds[i]);
                ShapeResizers[i].SetValue(AutomationProperties.NameProperty, ResizerAutomationIds[i]);
            }
            UpdateShapeBorders();
        }

        /// <summary>
        /// Creates one thumb per adjustment and text adjustment point, plus chart-element handles,
        /// without positioning them; the next Draw places them.
        /// </summary>
        public void AddHandles()
        {
            if (ViewModel.HasSelectedShape)
            {
                AddHandlesPrv(Handles, ViewModel.GetAdjustmentHandles().Count(), HANDLE_STYLE.Value, (i) => HANDLE_CURSOR.Value);
                AddHandlesPrv(TextHandles, ViewModel.GetTextAdjustmentHandles().Count(), TEXT_HANDLE_STYLE.Value, (i) => HANDLE_CURSOR.Value);
                AddChartElementHandles();
            }
        }

        /// <summary>
        /// Appends count new thumbs to the list. Automation IDs continue from the list's current
        /// length, so a second call numbers on from the first. Each thumb is wired for drags, added
        /// to the layer and hidden in view mode; the cursor factory receives the loop index.
        /// </summary>
        private void AddHandlesPrv(List<FrameworkElement> handles, int count, Style style, Func<int, Cursor> cursor)
        {
            for (int i = 0; i < count; i++)
            {
                var handle = new ThumbWithRightTap()
                {
                    Style = style,
                    Cursor = cursor(i),
                    Visibility = (!IsViewMode).ToVisibility()
                };
                AttachMouse(handle);
                AddToEditor(handle);
                //Add a custom automation property, so that adjustment points can be automatically tested.
                string automationId = $"AdjustmentHandle{handles.Count}";
                handle.SetValue(AutomationProperties.AutomationIdProperty, automationId);
                handle.SetValue(AutomationProperties.NameProperty, automationId);
                handles.Add(handle);
            }
        }

        public void RemoveHandles()
        {
            RemoveHandlesPrv(Handles);
            RemoveHandlesPrv(TextHandles);
            ClearChartElements();
        }

        /// <summary>
        /// Detaches drag handlers, takes every element off the layer and empties the list.
        /// </summary>
        private void RemoveHandlesPrv(List<FrameworkElement> handles) 
        {
            foreach (FrameworkElement handle in handles)
            {
                ThumbWithRightTap thumb = handle as ThumbWithRightTap;
                if (thumb != null)
                {
                    DetachMouse(thumb);
                }
                RemoveFromEditor(handle);
            }
            handles.Clear();
        }

        /// <summary>
        /// Wires drags before the elements join the layer, then listens for mode changes that
        /// toggle view mode.
        /// </summary>
        private void Add()
        {
            foreach (ThumbWithRightTap mouse in MouseEditShapes)
            {
                AttachMouse(mouse);
            }
            foreach (UIElement element in EditorShapes)
            {
                AddToEditor(element);
            }
            applicationMode.ModeChanged += OnApplicationModeChanged;
        }

        /// <summary>
        /// Detaches drag handlers from the thumbs, takes every selection element off the layer and
        /// unsubscribes from mode changes. The external control leaves the layer but the field
        /// keeps its reference.
        /// </summary>
        public void Remove()
        {
            foreach (FrameworkElement element in MouseEditShapes.Concat(Handles).Concat(TextHandles).Concat(ElementResizers).Concat(ChartFrames))
            {
                ThumbWithRightTap mouse = element as ThumbWithRightTap;
                if (mouse != null)
                {
                    DetachMouse(mouse);
                }
            }

            foreach (UIElement element in EditorShapes.Concat(Handles).Concat(TextHandles).Concat(ElementResizers)
                .Concat(ChartFrames).Concat(ChartMarkers))
            {
                RemoveFromEditor(element);
            }

            applicationMode.ModeChanged -= OnApplicationModeChanged;
            externalControl?.RemoveFromEditor();
        }

        /// <summary>
        /// Canvas children that hold every element this selection shows.
        /// </summary>
        private UIElementCollection ShapeSelectionLayer => Parent.ShapeSelectionLayer.Children;

        /// <summary>
        /// An element already present is logged and skipped, since WPF throws when the same element
        /// is added to a panel's children twice.
        /// </summary>
        private void AddToEditor(UIElement element)
        {
            if (!ShapeSelectionLayer.Contains(element))
            {
                ShapeSelectionLayer.Add(element);
            }
            else
            {
                Log.WriteRelease(TAG, "Shape selection element already in editor! Cannot add!");
            }
        }
        /// <summary>
        /// Removing an element that is not on the layer is logged and otherwise ignored.
        /// </summary>
        private void RemoveFromEditor(UIElement element)
        {
            if (ShapeSelectionLayer.Contains(element))
            {
                ShapeSelectionLayer.Remove(element);
            }
            else
            {
                Log.WriteRelease(TAG, "Shape selection element not in editor! Cannot remove!");
            }
        }
        /// <summary>
        /// Sets the thumb's RelativeContainer to the editor and subscribes the three drag handlers;
        /// DetachMouse removes the same handlers.
        /// </summary>
        private void AttachMouse(ThumbWithRightTap thumb)
        {
            thumb.RelativeContainer = Parent;
            thumb.AbsoluteDragStarted += Thumb_AbsoluteDragStarted;
            thumb.AbsoluteDragDelta += Thumb_AbsoluteDragDelta;
            thumb.AbsoluteDragCompleted += Thumb_AbsoluteDragCompleted;
        }

        /// <summary>
        /// DragDelta is reset before DragStart so the drag state is complete when MouseDown
        /// switches the selection.
        /// </summary>
        private void Thumb_AbsoluteDragStarted(object sender, double x, double y)
        {
            DragDelta = new Point(0, 0);
            DragStart = new Point(x, y);
            MouseDown(sender);
        }

        /// <summary>
        /// Ignores NaN and tiny moves, where the squared length is at most 0.4 (about 0.63 pixels).
        /// Example: (0.5, 0.3) gives 0.34 and is dropped; (1, 0) is processed. Otherwise the start
        /// point plus the running delta is converted to model coordinates for MouseMove.
        /// </summary>
        private void Thumb_AbsoluteDragDelta(object sender, double x, double y)
        {
            if (DragStart is Point s && DragDelta is Point d)
            {
                if (!double.IsNaN(x) && !double.IsNaN(y))
                {
                    const double TOLERANCE = 0.4;
                    if (x * x + y * y <= TOLERANCE)
                    {
                        return;
                    }

                    // The delta is added up, and the model point passed on uses the sum
                    // including this step.
                    DragDelta = Add(d, new Point(x, y));
                    MouseMove(sender, UIToModel(Add(s, DragDelta.Value)));
                }
            }
        }

        /// <summary>
        /// Converts a canvas point with the editor's current UIToModel transform.
        /// </summary>
        private Point UIToModel(Point pt)
        {
            return Parent.UIToModel.Transform(pt);
        }

        private static Point Add(Point p1, Point p2)
        {
            return new Point(p1.X + p2.X, p1.Y + p2.Y);
        }
        private static Point Subtract(Point p1, Point p2)
        {
            return new Point(p1.X - p2.X, p1.Y - p2.Y);
        }
        /// <summary>
        /// A crop resizer gets back the cursor saved at drag start before MouseUp ends the drag.
        /// </summary>
        private void Thumb_AbsoluteDragCompleted(object sender, double x, double y)
        {
            if (IsCrop && ShapeResizers.Contains(sender) && PreviousResizerCursor != null)
            {
                if (sender is FrameworkElement fe)
                {
                    fe.Cursor = PreviousResizerCursor;
                }
                PreviousResizerCursor = null;
            }

            MouseUp();
        }
        private void DetachMouse(ThumbWithRightTap thumb)
        {
            thumb.AbsoluteDragStarted -= Thumb_AbsoluteDragStarted;
            thumb.AbsoluteDragDelta -= Thumb_AbsoluteDragDelta;
            thumb.AbsoluteDragCompleted -= Thumb_AbsoluteDragCompleted;
        }

        /// <summary>
        /// Mouse down event handler
        /// </summary>
        /// <param name="sender">The element for which the event got triggered</param>
        private void MouseDown(object sender)
        {
            // Any text editing stops first so the drag acts on the shape rather than its text.
            if (ViewModel.IsEditingText)
            {
                ViewModel.StopTextEditing();
            }

            // Only the frame, the resizers and the rotator count as changing the selection;
            // adjustment handles and chart elements leave it as it is.
            bool changedSelection = (sender == ResizingFrameThumb || ShapeResizers.Contains(sender) || sender == RotatorFrameThumb);
            if (ViewModel.IsInsideRootShape() && changedSelection)
            {
                ViewModel.SwitchToRootShapeSelection();
            }

            // Switching to the whole group also drops the dash at once, since the group itself is
            // now selected.
            if (IsShapeGroup && changedSelection)
            {
                ViewModel.SwitchToShapeGroupSelection();
                ResizingFrameVM.DashArray = null;
            }

            // Dragging the whole chart clears any selected chart element, but only when this shape
            // is in the selection.
            if (ViewModel.HasSelectedChartElement && SelectionIndex != -1 && changedSelection)
            {
                ViewModel.ClearElementSelection();
            }

            // Saves the resizer's cursor and shows the crop-drag cursor for the length of the
            // drag.
            if (IsCrop && ShapeResizers.Contains(sender))
            {
                if (sender is FrameworkElement fe)
                {
                    PreviousResizerCursor = fe.Cursor;
                    fe.Cursor = CROP_RESIZE_DRAG_CURSOR.Value;
                }
            }
        }

        /// <summary>
        /// Mouse move event handler 
        /// </summary>
        /// <param name="sender">Tag that discerns resizers and frame</param>
        /// <param name="mouseModelPoint">The position of the mouse in model coordinates</param>
        public void MouseMove(object sender, Point mouseModelPoint)
        {
            // Moves are ignored when no shape is selected or the document cannot be edited.
            if (!ViewModel.HasSelectedShape)
            {
                // otherwise we could do a null reference somewhere below
                return;
            }

            if (!ViewModel.CanEditDocumentF())
            {
                return;
            }

            // Opens a change once per drag: IsPerformingChanges stops nested begins, and a frame
            // drag opens one only when the editor allows it. Only the next line depends on this
            // condition.
            if ((sender != ResizingFrameThumb || Parent.CanPerformChangesOnDrag()) && !ViewModel.IsPerformingChanges)
                Parent.BeginChangingShape();

            // Total displacement in model coordinates since the drag started, not the step since
            // the last event. Example: start (10, 10), mouse now at (15, 8) gives offset (5, -2).
            Point offset = Subtract(mouseModelPoint, DragStartInModel);

            // Dispatch is by which list holds the sender: adjustment handles, text handles, shape
            // resizers, element resizers, then frame or chart frame, rotator and markers.
            if (!(sender is FrameworkElement fe))
                return;

            //Adjustment handles
            if (Handles.Contains(fe))
            {
                // The handle's list position doubles as the view model's adjustment point index.
                int index = Handles.IndexOf(fe);
                ViewModel.ApplyAdjustmentHandle(index, offset);
                return;
            }

            if (TextHandles.Contains(fe)) 
            {
                var textHandleIndex = TextHandles.IndexOf(fe);
                ViewModel.ApplyTextAdjustmentHandle(textHandleIndex, offset);
                return;
            }

            //Shape resize
            if (ShapeResizers.Contains(fe))
            {
                // The resizer's position in the array picks its anchor, for example index 4 gives
                // (1, 1), the bottom-right corner.
                var resizerIndex = Array.IndexOf(ShapeResizers, fe);
                Point anchor = ResizerIndexes[resizerIndex];

                ResizeShape(anchor, offset);
                return;
            }

            if (ElementResizers.Contains(fe))
            {
                var elementIndex = ElementResizers.IndexOf(fe);
                // Element resizers use the same anchors by index and go through the same
                // ResizeShape call.
                Point anchor = ResizerIndexes[elementIndex];
                ResizeShape(anchor, offset);
                return;
            }

            //Shape move
            if (sender == ResizingFrameThumb || ChartFrames.Contains(sender))
            {
                // A zero offset is skipped so a press without movement does not drag the shape.
                if (offset != new Point(0, 0))
                {
                    Parent.DragSelectedShape(offset, DragStartInModel);
                }
                return;
            }
            //Shape rotate
            if (sender == RotatorFrameThumb)
            {
                // Rotation uses the absolute mouse position rather than the offset.
                ViewModel.RotateSelectedShapes(mouseModelPoint, SelectionIndex);
                return;
            }
            if (ChartMarkers.Contains(sender))
            {
                //nothing to do here
                return;
            }

            // Reached only for a sender that belongs to none of the lists above.
            Log.WriteRelease(TAG, $"Unexpected sender for MouseMove:{sender}");
        }

        /// <summary>
        /// True when one of the fixed thumbs holds mouse capture; adjustment handles and chart
        /// elements are not counted.
        /// </summary>
        public bool HasMouse => MouseEditShapes.Any((ThumbWithRightTap mes) => mes == System.Windows.Input.Mouse.Captured);

        /// <summary>
        /// Shift keeps the aspect ratio and Ctrl resizes about the centre; with either key the
        /// explicit resize is used, otherwise the automatic-aspect one. Keys are read on each move,
        /// so pressing one mid-drag takes effect at once.
        /// </summary>
        protected virtual void ResizeShape(Point anchor, Point offset)
        {
            bool fixedRatio = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            bool offsetCentered = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            if (fixedRatio || offsetCentered)
            {
                ViewModel.ResizeShape(anchor, SelectionIndex, offset, fixedRatio, offsetCentered);
            }
            else
            {
                ViewModel.ResizeShapeAutoAspect(anchor, SelectionIndex, offset);
            }
        }

        /// <summary>
        /// Mouse up event handler 
        /// </summary>
        public void MouseUp()
        {
            // Safe without a drag: the drag end runs only when one was started, and a commit only
            // when a change is open.
            if (DragStart != null)
            {
                //End dragging, but don't change anything
                Parent.EndDragSelectedShape();
                DragStart = null;
            }
            if (ViewModel.IsPerformingChanges)
            {
                Parent.CommitChangingShape();
            }
        }

        /// <summary>
        /// Position the controls
        /// </summary>
        public void Draw()
        {
            // Handles, frame, resizers and rotator are positioned only for a frame with area while
            // the frame is visible; resizers come before the rotator because DrawRotator reads
            // resizer 1's canvas position. The external control and chart selection are updated in
            // every case.
            var (frame, transform) = GetSelectionFrame();

            if ((frame.width() > 0) && (frame.height() > 0) && ResizingFrameVM.Opacity != 0)
            {
                DrawAdjustmentHandles(transform);
                DrawSelectionFrame(frame, transform);
                DrawResizers(frame, transform);
                DrawRotator(frame, transform);
            }

            externalControl?.AdjustPosition(frame, transform);
            DrawChartSelection(transform);
        }

        /// <summary>
        /// Clears text handles and chart elements unless this shape is selected, is a chart, and
        /// has a selected element with info. When the frame count changed, everything is rebuilt
        /// and the method calls itself to position the new elements.
        /// </summary>
        private void DrawChartSelection(Matrix3 transform)
        {
            ElementSelectionInfo elementInfo;
            if (SelectionIndex == -1 || !ViewModel.IsSelectedShapeChart(SelectionIndex)
                || !ViewModel.HasSelectedChartElement
                || (elementInfo = ViewModel.GetChartElementSelectionInfo()) == null)
            {
                RemoveHandlesPrv(TextHandles);
                ClearChartElements();
                return;
            }

            var frames = elementInfo._frames;
            var markers = elementInfo._markers;
            if (ChartFrames.Count == frames.Count)
            {
                foreach (var (f, frame) in ChartFrames.Zip(frames))
                {
                    Rect r = ShapeToUI(transform, frame);

                    SetTopLeft(f, r.TopLeft);
                    f.Width = r.Width;
                    f.Height = r.Height;
                }
            }
            else
            {
                RemoveHandlesPrv(TextHandles);
                ClearChartElements();
                AddHandlesPrv(TextHandles, ViewModel.GetTextAdjustmentHandles().Count(), TEXT_HANDLE_STYLE.Value, (i) => HANDLE_CURSOR.Value);
                AddChartElementHandles();
                DrawChartSelection(transform);
                return;
            }

            // A changed marker count rebuilds the chart elements before the markers are
            // positioned.
            if (ChartMarkers.Count != markers.Count)
            {
                RemoveHandlesPrv(TextHandles);
                ClearChartElements();
                AddHandlesPrv(TextHandles, ViewModel.GetTextAdjustmentHandles().Count(), TEXT_HANDLE_STYLE.Value, (i) => HANDLE_CURSOR.Value);
                AddChartElementHandles();
            }

            SetTopLeft(ChartMarkers, markers, transform);

            // Element resizers are positioned only for a resizable element with exactly one frame.
            if (HasResizableChartElement && frames.Count == 1)
            {
                PositionResizers(frames[0], transform, ElementResizers);
            }
        }

        /// <summary>
        /// Frames get the resizable or non-resizable style and take hits only for a movable
        /// element; markers get no cursor; resizers use the unrotated resize cursors by index.
        /// </summary>
        public void AddChartElementHandles()
        {
            if (!ViewModel.HasSelectedChartElement)
            {
                return;
            }

            ElementSelectionInfo s = ViewModel.GetChartElementSelectionInfo();

            if (s == null)
            {
                return;
            }

            AddHandlesPrv(ChartFrames, s._frames.Count, GetStyle(HasResizableChartElement ?
                "ChartElementSelectionFrameStyle" : "ChartElementSelectionFrameStyleNonResizable"), (_) => Cursors.SizeAll);

            ChartFrames.ForEach(cf => cf.IsHitTestVisible = HasMovableChartElement);

            AddHandlesPrv(ChartMarkers, s._markers.Count, GetStyle("ChartMarkerStyle"), (_) => null);
            if (HasResizableChartElement)
            {
                AddHandlesPrv(ElementResizers, ResizerIndexes.Length, ELEMENT_RESIZER_STYLE.Value, i => RESIZER_CURSORS[i]);
            }
        }

        /// <summary>
        /// False when there is no view model or no selected chart element.
        /// </summary>
        private bool HasResizableChartElement => ViewModel?.GetChartElementId()?.isResizeable() ?? false;

        private bool HasMovableChartElement => ViewModel?.GetChartElementId()?.isMovable() ?? false;

        private void ClearChartElements()
        {
            RemoveHandlesPrv(ChartFrames);
            RemoveHandlesPrv(ChartMarkers);
            RemoveHandlesPrv(ElementResizers);
        }

        /// <summary>
        /// Returns the frame in the shape's own coordinates and the transform into model space at
        /// the editor's current zoom.
        /// </summary>
        protected virtual (RectF Frame, Matrix3 Transform) GetSelectionFrame() => ViewModel.GetSelectionFrame(SelectionIndex, Parent.Zoom);

        private void DrawAdjustmentHandles(Matrix3 transform)
        {
            if (ViewModel.HasSelectedShape)
            {
                SetTopLeft(Handles, ViewModel.GetAdjustmentHandles(), transform);
                SetTopLeft(TextHandles, ViewModel.GetTextAdjustmentHandles(), transform);
            }
        }

        /// <summary>
        /// Places each element's top-left at its mapped point, only when the list is non-empty and
        /// the counts match; otherwise nothing moves.
        /// </summary>
        private void SetTopLeft(IList<FrameworkElement> handles, IEnumerable<PointF> points, Matrix3 transform)
        {
            if (handles.Count > 0 && handles.Count == points.Count())
            {
                foreach (var (handle, position) in handles.Zip(points))
                {
                    SetTopLeft(handle, ShapeToUI(transform, position));
                }
            }
        }

        protected ShapeEditorViewModel ViewModel => Parent.EditorViewModel;

        /// <summary>
        /// The four corners are mapped one by one, so a rotated or skewed frame becomes a rotated
        /// polygon; each point is rounded to whole pixels.
        /// </summary>
        private void DrawSelectionFrame(RectF frame, Matrix3 transform)
        {
            ResizingFrameVM.FramePoints = new PointCollection(new PointF[]
            {
                    new PointF(frame.left, frame.top),
                    new PointF(frame.right, frame.top),
                    new PointF(frame.right, frame.bottom),
                    new PointF(frame.left, frame.bottom),
            }.Select((modelPos) =>
            {
                var pxPos = ShapeToUI(transform, modelPos);
                return new Point(Math.Round(pxPos.X), Math.Round(pxPos.Y));
            }));
        }

        private bool IsRTL => Parent.FlowDirection == FlowDirection.RightToLeft;

        /// <summary>
        /// Each resizer goes to left + fx * width, top + fy * height. Example: frame left 10, top
        /// 20, width 100, height 50: top-right (1, 0) gives (110, 20), bottom (0.5, 1) gives (60,
        /// 70). Lists not holding exactly eight elements are left alone.
        /// </summary>
        private void PositionResizers(RectF frame, Matrix3 transform, IList<FrameworkElement> resizers)
        {
            if (resizers?.Count == ResizerIndexes.Length)
            {
                var framePositions = resizers.Zip(ResizerIndexes).Select(pair =>
                            new PointF(frame.left + (float)pair.Second.X * frame.width(),
                                                            frame.top + (float)pair.Second.Y * frame.height()));
                SetTopLeft(resizers, framePositions, transform);
            }
        }

        private void DrawResizers(RectF frame, Matrix3 transform)
        {
            PositionResizers(frame, transform, ShapeResizers);

            //Properly determine the amount to rotate resizer cursors
            //Flip the shape resizers if the shape is flipped
            bool isFlippedHorizontally = transform.getScaleX() * transform.getScaleY() < 0 || transform.getSkewX() * transform.getSkewY() > 0;
            // Rotation in degrees, normalised to [0, 360). Example: no rotation gives scaleY 1 and
            // skewX 0, so atan2 is 90 and the result is 90 - 90 = 0.
            double angle = (Math.Atan2(transform.getScaleY(), transform.getSkewX()) * 180f / Math.PI - 90 + 360) % 360;
            // Nearest 45-degree step, from 0 to 7. Example: angle 30 gives (int)52.5 / 45 = 1;
            // angle 20 gives 42 / 45 = 0.
            int additiveAngle = ((int)(angle + 45 / 2.0)) % 360 / 45; //The additive angle, for each 45 degrees
            // Nearest 90-degree step, from 0 to 3. Example: angle 50 gives 95 / 90 = 1; angle 40
            // gives 85 / 90 = 0.
            int cropAngle = ((int)(angle + 45)) % 360 / 90; //The crop angle, for each 90 degrees
            
            // During a crop drag the cursors are not reassigned, so the crop-drag cursor set in
            // MouseDown stays until release.
            bool noHover = !IsCrop || System.Windows.Input.Mouse.LeftButton != MouseButtonState.Pressed;
            for (int i = 0; i < ShapeResizers.Length; i++)
            {
                // Crop cursors are used only while both the view model and the resizers are in
                // crop mode.
                Cursor[] cursors = (ViewModel.IsCrop && ResizingThumbVM.CropPictureMode)
                    ? CROP_CURSORS.Value
                    : RESIZER_CURSORS;

                if (ResizingThumbVM.CropPictureMode)
                {
                    if (noHover)
                    {
                        // Two positions per 90-degree step. Example: cropAngle 1 gives resizer 0
                        // (top-left) the entry at index 2.
                        ShapeResizers[i].Cursor = cursors[(i + cropAngle * 2 /* to reach next item on circle */) % cursors.Length];
                    }
                    //We also need to rotate the content of the studs
                    ShapeResizers[i].RenderTransform = new RotateTransform(isFlippedHorizontally ? (angle - (i - 1) * 90f) : angle);
                }
                else if (noHover)
                {
                    //Even wrong, it makes sense due to a weird coincidence in the indices of RESIZER_CURSORS where the first half point down
                    //and the second half point up. This is needed, otherwise the left/right sizing is wrong (e.g. doesn't account for ShapeDirection).
                    int increment = ((i % 2 == 0) & isFlippedHorizontally) ? additiveAngle + 2 : additiveAngle;
                    // Even indices (the corners) move two extra steps when the shape is flipped,
                    // swapping their diagonals. RTL mirrors the index: i = 0 with no increment
                    // gives 8 - 1 - 1 = 6, a diagonal opposite to index 0's.
                    ShapeResizers[i].Cursor = cursors[IsRTL
                        ? ((cursors.Length - ((i + increment + 1) % cursors.Length) - 1))
                        : ((i + increment) % cursors.Length)];
                }
            }
        }

        /// <summary>
        /// The rotator sits 20 units above the top centre in the frame's own coordinates before the
        /// transform, so it stays above the top edge as the shape rotates.
        /// </summary>
        private void DrawRotator(RectF frame, Matrix3 transform)
        {
            var pos = new PointF(frame.centerX(), frame.top - 20f);
            var uiPos = ShapeToUI(transform, pos);

            SetTopLeft(RotatorFrameThumb, uiPos);

            //Anchor for the Top Center Point
            RotatorLink.X1 = Canvas.GetLeft(ShapeResizers[1]);
            // The link starts at the top-centre resizer's canvas position, which DrawResizers has
            // just set during this Draw.
            RotatorLink.Y1 = Canvas.GetTop(ShapeResizers[1]);

            //Circle Coordinates
            double dy = RotatorLink.Y1 - uiPos.Y; //In C#, Y axis is facing downward, so we need to subtract in this order to get a correct angle
            double dx = RotatorLink.X1 - uiPos.X; 
            // Angle from the rotator to the top resizer. Unrotated, the resizer is straight below
            // (dx 0, dy positive), so atan2 gives 90 degrees and the thumb turns 90 - 90 = 0.
            var rotationAngleInRadians = Math.Atan2(dy, dx);
            var rotationAngleInDegrees = rotationAngleInRadians * 180 / Math.PI - 90;

            //Rotate the thumbs accordingly
            RotatorFrameThumb.RenderTransform = new RotateTransform(rotationAngleInDegrees);

            //Adjust position of 2nd point
            var vectorLength = 20.0;
            // The link's far end lies half of 20 pixels (10) from the rotator towards the resizer.
            // Unrotated: X2 = uiPos.X and Y2 = uiPos.Y + 10.
            RotatorLink.X2 = uiPos.X + vectorLength * Math.Cos(rotationAngleInRadians) / 2;
            RotatorLink.Y2 = uiPos.Y + vectorLength * Math.Sin(rotationAngleInRadians) / 2;
        }

        private static void SetTopLeft(UIElement elem, Point uiPos)
        {
            Canvas.SetLeft(elem, uiPos.X);
            Canvas.SetTop(elem, uiPos.Y);
        }

        /// <summary>
        /// First corner of the polygon from the last DrawSelectionFrame: the mapped and rounded
        /// (left, top) point.
        /// </summary>
        public Point TopLeft => ResizingFrameVM.FramePoints[0];

        /// <summary>
        /// Maps a shape-space point through the shape transform into model space, then through the
        /// editor's ModelToUI into canvas pixels.
        /// </summary>
        private Point ShapeToUI(Matrix3 transform, PointF modelPos)
        {
            PointF posF = new PointF(modelPos.x, modelPos.y);
            transform.mapPointF(posF);
            return Parent.ModelToUI.Transform((Point)posF);
        }
        /// <summary>
        /// WPF's TransformBounds returns an axis-aligned box, so the result encloses the mapped
        /// rectangle rather than following any rotation.
        /// </summary>
        private Rect ShapeToUI(Matrix3 transform, RectF modelRect)
        {
            //Use DocumentLibrary.RectF within model so that Matrix3.mapRect doesn't mess up the values and is faster
            RectF r = new RectF(modelRect.leftTop(), modelRect.rightBottom());
            transform.mapRect(r);
            return Parent.ModelToUI.TransformBounds(new Rect(r.left, r.top, r.width(), r.height()));
        }
    }
}
