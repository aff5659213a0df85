/*
 * Draws a WPF ruler, horizontal or vertical, with the page scale, the margin area, table cells and
 * draggable handles, and turns drags into margin changes or table-border commands. Dependency
 * properties feed OnRender, which converts them into display units, paints rectangles, tick marks
 * and numbers, and records each handle's hit geometry and location in ThumbItems. The mouse
 * handlers hit-test those geometries, convert pixel movement into scale units and call the
 * handle's updateAction, which either writes StartMargin/EndMargin or executes
 * MoveTableBorderCommand. Right-to-left rulers are drawn under a mirror transform, while hit
 * geometry is mirrored by hand. Holding Alt during a drag replaces the tick marks with distance
 * arrows.
 */
using QuareFen.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using System.Windows.Automation.Peers;

namespace WordApp
{
    /// <summary>
    /// Hit geometry and handle locations exist only after a render, so dragging depends on OnRender
    /// having run since the last layout or data change. InitThumbItems, CanInteractWithControl,
    /// VerifyMinWhiteSpace, RenderScaleMarks, MouseDblClick and the table thumb drawing methods are
    /// virtual, so subclasses can add handles and change how they are painted.
    /// </summary>
    public class PixelRuler : UserControl
    {
        //PixelRuler type Thumbs (DragThumb) are the ones that should be able to be dragged.

        public PixelRuler()
            : base()
        {
            // Window-level key handlers and the static unit-change subscription are attached on
            // Loaded and removed on Unloaded, so their lifetime follows the control's presence in
            // the visual tree rather than the constructor.
            this.Loaded += new RoutedEventHandler(PixelRuler_Loaded);
            this.Unloaded += new RoutedEventHandler(PixelRuler_Unloaded);
        }

        /// <summary>
        /// Holds the window the key handlers were attached to, so they are removed from that same
        /// window even if the control is later moved to another one.
        /// </summary>
        private Window _keyWindow;

        /// <summary>
        /// RemoveHandler accepts a new delegate instance because delegates compare equal when they
        /// share a target and a method. Clearing the field makes a repeated call do nothing.
        /// </summary>
        private void DetachKeyHandlers()
        {
            if (_keyWindow != null)
            {
                _keyWindow.RemoveHandler(Keyboard.KeyUpEvent, new KeyEventHandler(PixelRuler_PreviewKeyUp));
                _keyWindow.RemoveHandler(Keyboard.KeyDownEvent, new KeyEventHandler(PixelRuler_PreviewKeyDown));
                _keyWindow = null;
            }
        }

        void PixelRuler_Unloaded(object sender, RoutedEventArgs e)
        {
            // MeasureUnitChanged is a static event, and a static event keeps every subscriber
            // reachable. Unsubscribing here stops an unloaded ruler from being kept alive and
            // redrawn.
            MeasureUnitsManager.MeasureUnitChanged -= MeasureUnitsManager_MeasureUnitChanged;
            DetachKeyHandlers();
        }

        /// <summary>
        /// The mouse overrides forward to the handlers with e.Source as the sender, so every
        /// position they read is relative to the element that raised the event.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            PixelRuler_MouseDown(e.Source, e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            PixelRuler_MouseUp(e.Source, e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            PixelRuler_MouseMove(e.Source, e);
        }

        void PixelRuler_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised more than once for the same control. Removing before adding
            // keeps exactly one subscription for the double-click and unit-change handlers.
            this.MouseDoubleClick -= PixelRuler_MouseDoubleClick;
            this.MouseDoubleClick += PixelRuler_MouseDoubleClick;
            MeasureUnitsManager.MeasureUnitChanged -= MeasureUnitsManager_MeasureUnitChanged;
            MeasureUnitsManager.MeasureUnitChanged += MeasureUnitsManager_MeasureUnitChanged;
            this.MouseLeave += PixelRuler_MouseLeave;
            // Key handlers are added on the containing Window, with handledEventsToo set to true,
            // so Alt presses are seen even when another element handled them. They are removed
            // on Unloaded.
            DetachKeyHandlers();
            // GetWindow returns null when the control is not hosted in a Window. In that case no
            // key handlers are attached and AltMode is driven only by the modifier check in
            // OnRender.
            _keyWindow = Window.GetWindow(this);
            if (_keyWindow != null)
            {
                _keyWindow.AddHandler(Keyboard.KeyUpEvent, new KeyEventHandler(PixelRuler_PreviewKeyUp), true);
                _keyWindow.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(PixelRuler_PreviewKeyDown), true);
            }
        }

        //should be overriten by derived classes
        virtual protected bool CanInteractWithControl(int controlType)
        {
            // Gates hit-testing by handle group: the drag group (index 0) follows
            // CanInteractWithDragControls, and every other group, including table borders, is
            // always interactive in this class.
            if (controlType == DragThumbs)
            {
                return CanInteractWithDragControls;
            }
            return true;
        }

        /// <summary>
        /// Set only while a drag is in progress and Alt is held. When it is true, OnRender draws
        /// distance arrows between handles instead of tick marks and numbers.
        /// </summary>
        public bool AltMode { get; set; }

        /// <summary>
        /// Looks up the ThumbItemData of the handle being dragged. It is valid only while
        /// trackingObject is set; reading it at any other time throws a NullReferenceException.
        /// </summary>
        protected ThumbItemData TrackingThumb
        {
            get
            {
                return ThumbItems[trackingObject.type][trackingObject.index];
            }
        }

        /// <summary>
        /// Usable height of the ruler band, written by OnRender as MarkLength - 14 and read by
        /// DrawScaleMarks and DrawNumberMarks. It is stale until the first render.
        /// </summary>
        protected double SegmentLength;

        /// <summary>
        /// Record whether OnRender actually pushed the mirror transform and the clip, so the
        /// matching Pop calls run only for pushes that happened and the DrawingContext stack stays
        /// balanced.
        /// </summary>
        private bool hasMirrorTransform = false, hasPushClip = false;

        //up-to-date values of stuff (relevant if its ViewModel has changed during mouse interaction)
        protected bool mouseDown = false;
        /// <summary>
        /// Last position at which a drag step was accepted by MoveThumb. It advances only on
        /// success, so a rejected step's movement is carried into the next attempt.
        /// </summary>
        protected Point? mousePrevPos = null;
        /// <summary>
        /// Position of the press that started the drag. Mouse moves measure the total drag distance
        /// from this point.
        /// </summary>
        protected Point? mouseDownPos = null;
        /// <summary>
        /// Total movement along the ruler axis since the press, in pixels, negated for
        /// right-to-left. MouseUp checks it for a non-zero value and MoveTableBorder reads it.
        /// </summary>
        protected double mouseDownDelta = 0;
        /// <summary>
        /// Group and index of the handle being dragged, or null when the press hit no handle.
        /// </summary>
        protected ThumbObject trackingObject = null;
        /// <summary>
        /// True while the pointer is dragged below the ruler with a deletable handle, so rendering
        /// can show that releasing will delete it.
        /// </summary>
        protected bool preDeleteState = false;
        /// <summary>
        /// Offset from the grabbed handle's recorded location to the press point, captured at mouse
        /// down.
        /// </summary>
        protected Vector? trackingObjectOriginMouseDelta = null;

        /// <summary>
        /// Text height the cached geometries were built at. A change of height discards the whole
        /// cache in GetTextGeometry.
        /// </summary>
        private double GeometryTextHeight;

        /// <summary>
        /// Pixel length of the ruler track. Every pixel-to-scale conversion divides by it: one
        /// scale unit is Length / (ScaleLength + BalloonPaneWidth) pixels.
        /// </summary>
        public double Length
        {
            get { return (double)this.GetValue(LengthProperty); }
            set { this.SetValue(LengthProperty, value); }
        }

        /// <summary>
        /// Pixel position where the page begins on the ruler. It is added to draw offsets and is
        /// the base for right-to-left mirroring.
        /// </summary>
        public double PageStart
        {
            get { return (double)this.GetValue(PageStartProperty); }
            set { this.SetValue(PageStartProperty, value); }
        }

        /// <summary>
        /// Page length in scale units. The margins, gutter, the values passed to updateAction and
        /// the CellBoxesList positions all use the same units.
        /// </summary>
        public double ScaleLength
        {
            get { return (double)this.GetValue(ScaleLengthProperty); }
            set { this.SetValue(ScaleLengthProperty, value); }
        }

        /// <summary>
        /// Scroll amount subtracted from the drawing origin, or added to it in right-to-left, so
        /// the scale follows the scrolled page.
        /// </summary>
        public double ScrollOffset
        {
            get { return (double)this.GetValue(ScrollOffsetProperty); }
            set { this.SetValue(ScrollOffsetProperty, value); }
        }

        /// <summary>
        /// Converts scale units to the user's display unit. When it is null,
        /// GetPropertyValuesInLocalUnits keeps raw values and default steps, and MoveThumb refuses
        /// every drag.
        /// </summary>
        public UnitConverter ValueConverter
        {
            get { return (UnitConverter)this.GetValue(ValueConverterProperty); }
            set { this.SetValue(ValueConverterProperty, value); }
        }

        /// <summary>
        /// SmallStep, Step and NumbersStep are overwritten by GetPropertyValuesInLocalUnits on each
        /// render, so values set from outside last only until the next redraw.
        /// </summary>
        public double SmallStep
        {
            get { return (double)this.GetValue(SmallStepProperty); }
            set { this.SetValue(SmallStepProperty, value); }
        }

        public double Step
        {
            get { return (double)this.GetValue(StepProperty); }
            set { this.SetValue(StepProperty, value); }
        }

        public double NumbersStep
        {
            get { return (double)this.GetValue(NumbersStepProperty); }
            set { this.SetValue(NumbersStepProperty, value); }
        }

        public double ScaleZeroPosition
        {
            get { return (double)this.GetValue(ScaleZeroPositionProperty); }
            set { this.SetValue(ScaleZeroPositionProperty, value); }
        }

        /// <summary>
        /// Under FlipRightToLeft the start and end dependency properties are exchanged, so
        /// StartMargin always means the margin at the ruler's logical start. EndMargin mirrors this
        /// swap.
        /// </summary>
        public double StartMargin
        {
            get { return FlipRightToLeft ? (double)this.GetValue(EndMarginProperty) : (double)this.GetValue(StartMarginProperty); }
            set
            {
                if (FlipRightToLeft)
                    this.SetValue(EndMarginProperty, value);
                else 
                    this.SetValue(StartMarginProperty, value);
            }
        }

        /// <summary>
        /// The gutter is added to the start margin in left-to-right and to the end margin in
        /// right-to-left, through StartGutter and EndGutter.
        /// </summary>
        public double Gutter
        {
            get { return (double)this.GetValue(GutterProperty); }
            set { this.SetValue(GutterProperty, value); }
        }

        private double StartGutter
        {
            get { return FlipRightToLeft ? 0 : Gutter; }
        }

        private double EndGutter
        {
            get { return FlipRightToLeft ? Gutter : 0; }
        }

        public double EndMargin
        {
            get { return FlipRightToLeft ? (double)this.GetValue(StartMarginProperty) : (double)this.GetValue(EndMarginProperty); }
            set
            {
                if (FlipRightToLeft)
                    this.SetValue(StartMarginProperty, value);
                else 
                    this.SetValue(EndMarginProperty, value);
            }
        }

        /// <summary>
        /// Width of the balloon pane in scale units. It lengthens the track that Length covers, so
        /// the page itself occupies only part of the pixels (see GetPageLength).
        /// </summary>
        public double BalloonPaneWidth
        {
            get { return (double)this.GetValue(BalloonPaneWidthProperty); }
            set { this.SetValue(BalloonPaneWidthProperty, value); }
        }

        public RulerResizeViewModel RulerSizerViewModel
        {
            get { return (RulerResizeViewModel)this.GetValue(RulerSizerViewModelProperty); }
            set { this.SetValue(RulerSizerViewModelProperty, value); }
        }

        public MarksLocation Marks
        {
            get { return (MarksLocation)this.GetValue(MarksProperty); }
            set { this.SetValue(MarksProperty, value); }
        }

        public ScaleDirection ApplyScaleDirection
        {
            get { return (ScaleDirection)this.GetValue(ApplyScaleDirectionProperty); }
            set { this.SetValue(ApplyScaleDirectionProperty, value); }
        }

        public TextDirection ApplyTextDirection
        {
            get { return (TextDirection)this.GetValue(ApplyTextDirectionProperty); }
            set { this.SetValue(ApplyTextDirectionProperty, value); }
        }

        public ICommand SectionPropertiesApplyCommand
        {
            get { return (ICommand)this.GetValue(SectionPropertiesApplyCommandProperty); }
            set { this.SetValue(SectionPropertiesApplyCommandProperty, value); }
        }

        public ICommand MoveTableBorderCommand
        {
            get { return (ICommand)this.GetValue(MoveTableBorderCommandProperty); }
            set { this.SetValue(MoveTableBorderCommandProperty, value); }
        }

        public List<RulerBorderInfo> CellBoxesList
        {
            get { return (List<RulerBorderInfo>)this.GetValue(CellBoxesListProperty); }
            set { this.SetValue(CellBoxesListProperty, value); }
        }

        public bool UseTextBox
        {
            get { return (bool)this.GetValue(UseTextBoxProperty); }
            set { this.SetValue(UseTextBoxProperty, value); }
        }

        public object TextBoxRect
        {
            get { return this.GetValue(TextBoxRectProperty); }
            set { this.SetValue(TextBoxRectProperty, value); }
        }

        /// <summary>
        /// Returns the text box bounds in ruler-axis coordinates, or null when text-box mode is off
        /// or no rectangle is set. For a vertical ruler X/Y and width/height are swapped, so a rect
        /// at (10, 40) sized 100×30 becomes (40, 10) sized 30×100.
        /// </summary>
        public Rect? TextBoxRectangle
        {
            get
            {
                if (!UseTextBox)
                    return null;

                if (TextBoxRect == null)
                    return null;

                if (IsVertical)
                {
                    var rect = (Rect)TextBoxRect;
                    return new Rect(rect.Top, rect.Left, rect.Height, rect.Width);
                }
                else
                    return (Rect)TextBoxRect;
            }
        }

        /// <summary>
        /// Cache of text geometries keyed by the label string. It avoids rebuilding glyph outlines
        /// for the same number on every render and is reset whenever the text height changes.
        /// </summary>
        private Dictionary<string, Geometry> _textGeometryList = new Dictionary<string, Geometry>();
        /// <summary>
        /// Pens and brushes are static and are built once, on the first render, by InitDrawingPens.
        /// All ruler instances share them.
        /// </summary>
        protected static Pen InnerMarksPen = null;
        protected static Pen NumberMarksPen = null;
        protected static Pen BorderPen = null;
        protected static Pen ArrowsPen = null;
        protected static Pen DragTablePen = null;
        protected static Pen ThumbBorderPen = null;
        protected static SolidColorBrush brushWhiteFill = null;
        protected static SolidColorBrush brushDarkFill = null;
        protected static SolidColorBrush brushMoreDarkFill = null;
        protected static SolidColorBrush brushThumbFill = null;
        /// <summary>
        /// Half-pixel offset added to whole-pixel coordinates so that one-pixel lines fall on pixel
        /// centers and render crisp rather than blurred over two pixels.
        /// </summary>
        protected static double pixelOffset = 0.5;
        /// <summary>
        /// Number of ThumbItem values, used as the initial capacity of the outer ThumbItems list.
        /// </summary>
        public static int ThumbItemsCount = Enum.GetNames(typeof(ThumbItem)).Length;

        /// <summary>
        /// Properties that affect the drawing register InvalidateOnChanged, so setting one to a
        /// different value schedules a redraw.
        /// </summary>
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register("Length", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)300, InvalidateOnChanged));

        public static readonly DependencyProperty PageStartProperty =
            DependencyProperty.Register("PageStart", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)0, InvalidateOnChanged));

        public static readonly DependencyProperty ScaleLengthProperty =
            DependencyProperty.Register("ScaleLength", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)0, InvalidateOnChanged));
                
        public static readonly DependencyProperty ScrollOffsetProperty =
            DependencyProperty.Register("ScrollOffset", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)0, InvalidateOnChanged));

        /// <summary>
        /// Registered without a change callback, so assigning a new converter does not redraw the
        /// ruler by itself.
        /// </summary>
        private static readonly DependencyProperty ValueConverterProperty =
            DependencyProperty.Register("ValueConverter", typeof(UnitConverter), typeof(PixelRuler),
            new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// The step properties have no change callback, so the writes GetPropertyValuesInLocalUnits
        /// makes inside OnRender do not request another render.
        /// </summary>
        public static readonly DependencyProperty SmallStepProperty =
            DependencyProperty.Register("SmallStep", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)1));

        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)10));

        public static readonly DependencyProperty NumbersStepProperty =
            DependencyProperty.Register("NumbersStep", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)10));

        public static readonly DependencyProperty ScaleZeroPositionProperty =
            DependencyProperty.Register("ScaleZeroPosition", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)0, InvalidateOnChanged)); 

        public static readonly DependencyProperty StartMarginProperty =
            DependencyProperty.Register("StartMargin", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)0, InvalidateOnChanged));

        public static readonly DependencyProperty GutterProperty =
            DependencyProperty.Register("Gutter", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)0, InvalidateOnChanged));

        public static readonly DependencyProperty EndMarginProperty =
            DependencyProperty.Register("EndMargin", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)0, InvalidateOnChanged));

        public static readonly DependencyProperty BalloonPaneWidthProperty =
            DependencyProperty.Register("BalloonPaneWidth", typeof(double), typeof(PixelRuler),
            new FrameworkPropertyMetadata((double)0, InvalidateOnChanged));

        public static readonly DependencyProperty RulerSizerViewModelProperty =
            DependencyProperty.Register("RulerSizerViewModel", typeof(TableResizeViewModel), typeof(PixelRuler),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty MarksProperty =
            DependencyProperty.Register("Marks", typeof(MarksLocation), typeof(PixelRuler),
            new FrameworkPropertyMetadata(MarksLocation.Up, InvalidateOnChanged));

        public static readonly DependencyProperty ApplyScaleDirectionProperty =
            DependencyProperty.Register("ApplyScaleDirection", typeof(ScaleDirection), typeof(PixelRuler),
            new FrameworkPropertyMetadata(ScaleDirection.LeftToRight, InvalidateOnChanged));

        public static readonly DependencyProperty ApplyTextDirectionProperty =
            DependencyProperty.Register("ApplyTextDirection", typeof(TextDirection), typeof(VerticalPixelRuler),
            new FrameworkPropertyMetadata(TextDirection.Up, InvalidateOnChanged));

        public static readonly DependencyProperty SectionPropertiesApplyCommandProperty =
            DependencyProperty.Register("SectionPropertiesApplyCommand", typeof(ICommand), typeof(PixelRuler),
            new FrameworkPropertyMetadata((PropertyChangedCallback)(null)));

        public static readonly DependencyProperty MoveTableBorderCommandProperty =
            DependencyProperty.Register("MoveTableBorderCommand", typeof(ICommand), typeof(PixelRuler),
            new FrameworkPropertyMetadata((PropertyChangedCallback)(null)));

        /// <summary>
        /// A change rebuilds the table-handle list through CellBoxesListChanged as well as
        /// invalidating.
        /// </summary>
        public static readonly DependencyProperty CellBoxesListProperty =
            DependencyProperty.Register("CellBoxesList", typeof(List<RulerBorderInfo>), typeof(PixelRuler),
            new FrameworkPropertyMetadata(null, CellBoxesListChanged));

        public static readonly DependencyProperty UseTextBoxProperty =
            DependencyProperty.Register("UseTextBox", typeof(bool), typeof(PixelRuler),
            new FrameworkPropertyMetadata(false, InvalidateOnChanged));

        public static readonly DependencyProperty TextBoxRectProperty =
            DependencyProperty.Register("TextBoxRect", typeof(object), typeof(PixelRuler),
            new FrameworkPropertyMetadata(null, InvalidateOnChanged));

        /// <summary>
        /// Indices of the two handle groups in ThumbItems: group 0 holds page-margin and indent
        /// handles indexed by ThumbItem, group 1 holds one handle per table border.
        /// </summary>
        public readonly int DragThumbs = 0;
        public readonly int TableThumbs = 1;

        /// <summary>
        /// Lets subclasses turn off hit-testing of the drag group, through CanInteractWithControl.
        /// </summary>
        public virtual bool CanInteractWithDragControls
        {
            get { return true; }
        }

        //should be overridden in derived classes if other objects
        //(like paragraphs in writer) need to be selected.
        virtual public void NotifyUpdateProperties()
        {
            // Runs after a drag that actually moved, so the owner can apply the new margins
            // through SectionPropertiesApplyCommand before the ruler redraws.
            NotifyUpdatePageProperties();
        }

        /// <summary>
        /// Executes the apply command with a null parameter, when a command is bound, and then
        /// requests a redraw.
        /// </summary>
        private void NotifyUpdatePageProperties()
        {
            if (SectionPropertiesApplyCommand != null)
            {
                SectionPropertiesApplyCommand.Execute(null);
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Returns how much page width is left between the margins after keeping a reserve of 15 mm
        /// (horizontal) or 5 mm (vertical), converted into the converter's value type. In text-box
        /// mode the box width is used instead and the result never drops below zero.
        /// </summary>
        protected double GetWhiteSpaceLength()
        {
            double start = 0;
            if(IsHorizontal)
            {
                start = MeasureUnitsManager.Convert(UnitType.Millimeter, ValueConverter.ValueType, 15f);
            }
            else
            {
                start = MeasureUnitsManager.Convert(UnitType.Millimeter, ValueConverter.ValueType, 5f);
            }
            if (UseTextBox)
            {
                if (TextBoxRectangle != null)
                {
                    // Converts the text box width from pixels to scale units: a 200 px box on an
                    // 800 px ruler with ScaleLength 12000 gives 3000.
                    var textBoxLength = TextBoxRectangle.Value.Width * ScaleLength / Length;
                    if (textBoxLength - start < 0)
                        return 0;
                    return textBoxLength - start;
                }      
            }
            // Example: ScaleLength 12000, margins 1440 + 1440, gutter 0 and a reserve of 850 leave
            // 8270.
            return ScaleLength - StartMargin - Gutter - EndMargin - start;
        }

        /// <summary>
        /// A margin move is allowed only if the white space still stays positive after the change:
        /// a move with delta 300 needs more than 300 of space left.
        /// </summary>
        protected virtual bool VerifyMinWhiteSpace(ThumbItem movingObject, double delta)
        {
            return GetWhiteSpaceLength() - delta > 0;
        }

        /// <summary>
        /// The handle lists are created on first access, so anything that touches ThumbItems,
        /// including hit-testing before the first render, finds both groups in place.
        /// </summary>
        public List<List<ThumbItemData>> ThumbItems
        {
            get
            {
                if (_thumbItems == null)
                {
                    InitThumbItems();
                }
                return _thumbItems;
            }
            set { _thumbItems = value; }
        }

        protected List<List<ThumbItemData>> _thumbItems = null;
        /// <summary>
        /// Builds group 0 with one entry per ThumbItem value and an empty group 1. Only the two
        /// margin handles get an updateAction here, so by default only they can be dragged.
        /// </summary>
        protected virtual void InitThumbItems()
        {
            _thumbItems = new List<List<ThumbItemData>>(ThumbItemsCount);
            _thumbItems.Add(new List<ThumbItemData>());
            _thumbItems.Add(new List<ThumbItemData>());

            // Each entry's index is the enum value, and lookups such as
            // [(int)ThumbItem.StartMargin] rely on the enum values running consecutively from
            // zero.
            foreach (int item in Enum.GetValues(typeof(ThumbItem)))
            {
                _thumbItems[DragThumbs].Add(new ThumbItemData { index = item, itemGeometry = null, });
            }

            // In right-to-left the visually left handle is EndMargin, so the tooltips are swapped
            // to keep "left" and "right" matching what the user sees.
            if (IsHorizontal)
            {
                if (FlipRightToLeft)
                {
                    _thumbItems[DragThumbs][(int)ThumbItem.EndMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_LeftMargin");
                    _thumbItems[DragThumbs][(int)ThumbItem.StartMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_RightMargin");
                }
                else
                {
                    _thumbItems[DragThumbs][(int)ThumbItem.StartMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_LeftMargin");
                    _thumbItems[DragThumbs][(int)ThumbItem.EndMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_RightMargin");
                }        
            }
            else
            {
                _thumbItems[DragThumbs][(int)ThumbItem.StartMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TopMargin");
                _thumbItems[DragThumbs][(int)ThumbItem.EndMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_ButtomMargin");
            }
            // Receives the drag distance in scale units. Positive delta widens the start margin;
            // the move is refused if it would use up the white space or push the margin below
            // zero.
            _thumbItems[DragThumbs][(int)ThumbItem.StartMargin].updateAction = delta =>
                {
                    if (!VerifyMinWhiteSpace(ThumbItem.StartMargin, delta))
                        return false;

                    //Check if the move will go out of the page
                    if (StartMargin + delta < 0)
                        return false;

                    StartMargin += delta;

                    return true;
                };

            // The end margin is measured from the far edge, so a rightward drag (positive delta)
            // shrinks it. The white-space check therefore uses -delta: dragging 200 left grows the
            // margin by 200 and needs more than 200 of space.
            _thumbItems[DragThumbs][(int)ThumbItem.EndMargin].updateAction = delta =>
            {
                if (!VerifyMinWhiteSpace(ThumbItem.EndMargin, -delta))
                    return false;

                //Check if the move will go out of the page
                if (EndMargin - delta < 0)
                    return false;

                EndMargin -= delta;

                return true;
            };
        }
        /// <summary>
        /// Called after every render so the margin tooltips follow a change of scale direction.
        /// Vertical rulers keep the top/bottom tooltips set in InitThumbItems.
        /// </summary>
        protected virtual void UpdateThumbTooltip()
        {
            if (IsHorizontal)
            {
                if (FlipRightToLeft)
                {
                    _thumbItems[DragThumbs][(int)ThumbItem.EndMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_LeftMargin");
                    _thumbItems[DragThumbs][(int)ThumbItem.StartMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_RightMargin");
                }
                else
                {
                    _thumbItems[DragThumbs][(int)ThumbItem.StartMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_LeftMargin");
                    _thumbItems[DragThumbs][(int)ThumbItem.EndMargin].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_RightMargin");
                }
            }
        }


        /// <summary>
        /// Shared change callback that redraws only when the value really changed, compared with
        /// object.Equals, so setting an equal value causes no repaint.
        /// </summary>
        private static void InvalidateOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            if (!object.Equals(args.NewValue, args.OldValue))
            {
                (d as PixelRuler).InvalidateVisual();
            }
        }


        /// <summary>
        /// Replaces the table-handle group with a fresh empty list, or appends one if the group is
        /// missing, whenever the cell list changes. Entries are filled again by
        /// DrawTableBorderThumbGeometry on the next render. Nothing is done if the handle lists
        /// were never created.
        /// </summary>
        private static void CellBoxesListChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            InvalidateOnChanged(d, args);

            PixelRuler pr = d as PixelRuler;
            if (pr != null && pr._thumbItems != null)
            {
                int count = 0;
                if (pr.CellBoxesList != null)
                {
                    count = pr.CellBoxesList.Count;
                }
                if (pr._thumbItems.Count > pr.TableThumbs)
                {
                    pr._thumbItems[pr.TableThumbs] = new List<ThumbItemData>(count);
                }
                else
                {
                    pr._thumbItems.Add(new List<ThumbItemData>(count));
                }
            }
        }

        /// <summary>
        /// Drives the dashed guide line shown while dragging through the resize view model. The
        /// first call of a drag makes it visible and anchors it at the handle's recorded location;
        /// later calls update only the change.
        /// </summary>
        private void DragDashedRulerLine(double delta)
        {
            if (RulerSizerViewModel == null)
            {
                return;
            }

            if (mousePrevPos != null && RulerSizerViewModel.Visible == false)
            {
                RulerSizerViewModel.Visible = true;
                // A horizontal ruler moves vertical borders, so the guide line's orientation is
                // the opposite of the ruler's.
                RulerSizerViewModel.Horizontal = !IsHorizontal;
                RulerSizerViewModel.SelectedBorderPosition = TrackingThumb.location;
            }

            if (IsHorizontal)
            {
                RulerSizerViewModel.HorizontalChange = FlipDeltaIfRightToLeft(delta);
            }
            else
            {
                RulerSizerViewModel.VerticalChange = delta;
            }
        }

        /// <summary>
        /// Converts the pixel movement into scale units and lets the handle's updateAction accept
        /// or reject it. Example: 8 px on an 800 px track with ScaleLength 12000 and no balloon
        /// pane is 120 units. It returns false without a converter or an updateAction.
        /// </summary>
        bool MoveThumb(ThumbObject trackingObj, double delta)
        {
            if (ValueConverter != null && ThumbItems[trackingObj.type][trackingObj.index].updateAction != null)
            {
                double newDistance = delta / Length * (ScaleLength + BalloonPaneWidth);
                if (ThumbItems[trackingObj.type][trackingObj.index].updateAction(newDistance))
                {
                    InvalidateVisual();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the drag-group handle under the double-click and opens the paragraph dialog for
        /// indent handles or the page-setup dialog for margin handles. Handles without geometry, or
        /// not drawn yet, are skipped.
        /// </summary>
        protected virtual void MouseDblClick(object sender, MouseButtonEventArgs e)
        {
            foreach (var itemData in ThumbItems[DragThumbs])
            {
                if (itemData == null || itemData.itemGeometry == null)
                    continue;

                Point position = e.GetPosition(sender as IInputElement);
                position = new Point(position.X, position.Y);
                // The index check keeps the cast to ThumbItem within the defined enum range.
                if (itemData.itemGeometry.FillContains(position) && itemData.index < Enum.GetValues(typeof(ThumbItem)).Length)
                {
                    ThumbItem item = (ThumbItem)itemData.index;
                    switch (item)
                    {
                        case ThumbItem.FirstLineIndent:
                        case ThumbItem.HangingIndent:
                        case ThumbItem.LeftIndent:
                        case ThumbItem.RightIndent:
                            WordCommands.OpenParagraphDialog.Execute(null, (IInputElement)null);
                            e.Handled = true;
                            break;
                        case ThumbItem.StartMargin:
                        case ThumbItem.EndMargin:
                            WordCommands.OpenPageSetupDialogContextMenu.Execute(null, (IInputElement)null);
                            e.Handled = true;
                            break;
                    }
                }
            }
        }

        void PixelRuler_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MouseDblClick(sender, e);
        }

        /// <summary>
        /// Ends a drag: it either deletes the handle, if the pointer was released below the ruler,
        /// or applies the final step. It then hides the guide line, reports the change and releases
        /// capture. The drag fields are reset in every case.
        /// </summary>
        void PixelRuler_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseDown && mousePrevPos != null)
            {
                // mouseDown must be false before MoveThumb runs below: MoveTableBorder executes
                // MoveTableBorderCommand only when no drag is in progress, so this order is what
                // turns a table-border drag into an actual resize.
                mouseDown = false;
                AltMode = false;

                Point mouseNewCoord = GetPosition(e, (IInputElement)sender);
                // Releasing below the ruler's height deletes a handle that allows it: DoDelete is
                // set and updateAction(0) lets the handle act on that flag.
                if (mouseNewCoord.Y > this.Height  && trackingObject != null && ThumbItems[trackingObject.type][trackingObject.index].CanBeDeleted)
                {
                    ThumbItems[trackingObject.type][trackingObject.index].DoDelete = true;
                    ThumbItems[trackingObject.type][trackingObject.index].updateAction(0);
                    preDeleteState = false;
                    InvalidateVisual();
                }
                else
                {
                    // The last step is measured from the last accepted position, so movement
                    // rejected during the drag is tried once more on release.
                    double delta = GetMouseDelta(mouseNewCoord, mousePrevPos.Value);

                    if (trackingObject != null)
                    {
                        ThumbItems[trackingObject.type][trackingObject.index].PreDeleteState = false;
                        preDeleteState = false;
                        //the last move of the mouse might cut the hanging or first line indent.
                        //So we need to move back the mouse to the previous position and do the MoveThumb.
                        //Especially nice for horizontal ruler, because drawing of hanging and first line indents overlap
                        //and are hard to mouse drag in the same-place-position without being able to see them.
                        MoveThumb(trackingObject, FlipDeltaIfRightToLeft(delta));
                    }
                }

                if (RulerSizerViewModel != null)
                    RulerSizerViewModel.Visible = false;
                // Nothing is reported when the pointer ended where it was pressed, so a plain
                // click does not run the apply command.
                if (mouseDownDelta != 0)
                {
                    NotifyUpdateProperties();
                }

                // Releasing capture raises LostMouseCapture, but mouseDown is already false at
                // this point, so OnLostMouseCapture leaves the state alone.
                ReleaseMouseCapture();
            }

            mouseDown = false;
            mousePrevPos = null;
            mouseDownPos = null;
            mouseDownDelta = 0;
        }

        /// <summary>
        /// A single tooltip instance is shared by every ruler. It is closed when a drag starts,
        /// when the pointer leaves and when no handle is under the pointer.
        /// </summary>
        private static ToolTip tip = new ToolTip();
        /// <summary>
        /// While dragging, it applies incremental moves to the tracked handle; otherwise it updates
        /// the cursor and tooltip for whatever handle lies under the pointer.
        /// </summary>
        void PixelRuler_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown && mousePrevPos != null)
            {
                tip.IsOpen = false;
                Point mouseNewCoord = GetPosition(e, (IInputElement)sender);
                preDeleteState = false;
                // Below the ruler a deletable handle only enters its pre-delete state. No move is
                // applied until the pointer returns or the button is released.
                if (mouseNewCoord.Y > this.Height && trackingObject != null && ThumbItems[trackingObject.type][trackingObject.index].CanBeDeleted)
                {
                    ThumbItems[trackingObject.type][trackingObject.index].PreDeleteState = true;
                    preDeleteState = true;
                    InvalidateVisual();
                    return;
                }

                // The total distance from the press is kept for the guide line and
                // MoveTableBorder, while the step actually applied to the handle is measured from
                // the last accepted position.
                double delta = GetMouseDelta(mouseNewCoord, mouseDownPos.Value);
                delta = FlipDeltaIfRightToLeft(delta);
                mouseDownDelta = delta;
                //Check for 0 value (no movement)
                if (delta != 0)
                {
                    double deltaFromPrevious = GetMouseDelta(mouseNewCoord, mousePrevPos.Value);

                    deltaFromPrevious = FlipDeltaIfRightToLeft(deltaFromPrevious);

                    if (trackingObject != null)
                    {
                        // mousePrevPos advances only when the step is accepted. After a rejection,
                        // for example a margin that would go negative, the next move retries from
                        // the same point with the accumulated distance.
                        if (MoveThumb(trackingObject, deltaFromPrevious))
                        {
                            mousePrevPos = mouseNewCoord;
                            DragDashedRulerLine(delta);
                            return;
                        }
                    }
                }
            }
            else
            {
                // Stylus input also raises mouse events. Hover feedback is limited to real mouse
                // input.
                if (e.StylusDevice == null)//no touch event so we have a mouse event
                {
                    Point mousePos = e.GetPosition(sender as IInputElement);
                    ThumbObject thumbId = getSelectedThumb(mousePos);

                    SetMouseCursor(thumbId);

                }
            }
        }
        /// <summary>
        /// Chooses the cursor for the handle under the pointer: resize arrows for margins and table
        /// borders, a hand for the other drag handles, and the arrow when nothing is hit. It also
        /// shows the handle's tooltip at the pointer.
        /// </summary>
        private void SetMouseCursor( ThumbObject thumbId)
        {
                if (thumbId != null)
                {
                    if (thumbId.type == DragThumbs)
                    {
                        if (thumbId.index == (int)ThumbItem.EndMargin || thumbId.index == (int)ThumbItem.StartMargin)
                        {        
                            // In text-box mode the margins cannot be dragged, so they get no
                            // resize cursor and no tooltip, matching the refusal in
                            // PixelRuler_MouseDown.
                            if (UseTextBox)
                            {
                                Cursor = Cursors.Arrow;
                                tip.IsOpen = false;
                                return;
                            }
                            else
                            {
                                if (IsHorizontal)
                                {
                                    Cursor = Cursors.SizeWE;
                                }
                                else
                                {
                                    Cursor = Cursors.SizeNS;
                                }
                            }
                        }
                        else
                        {
                            Cursor = Cursors.Hand;
                        }
                    }
                    else if (thumbId.type > DragThumbs)
                    {

                        if (IsHorizontal)
                        {
                            Cursor = Cursors.SizeWE;
                        }
                        else
                        {
                            Cursor = Cursors.SizeNS;
                        }
                    }
         
                    var tagetItemData = ThumbItems[thumbId.type][thumbId.index];
                    var tooltipText = tagetItemData.Tooltip;
                    if (!String.IsNullOrEmpty(tooltipText))
                    {
                        // The tooltip is reopened only when it is closed or its text changed, so
                        // moving over the same handle does not make it flicker.
                        if (!tip.IsOpen || !tooltipText.Equals((string)tip.Content))
                        {
                            var toolTip = tip;

                            toolTip.IsOpen = false;
                            toolTip.Content = tooltipText;
                            toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                            toolTip.IsOpen = true;
                        }
                    }
                }
                else
                {
                    if (this.Cursor != Cursors.Arrow)
                    {
                        this.Cursor = Cursors.Arrow;
                        tip.IsOpen = false;
                    }
                }
        }

        private void PixelRuler_MouseLeave(object sender, MouseEventArgs e)
        {
            tip.IsOpen = false;
        }

        /// <summary>
        /// Capture can be lost without a button release, for example when another element captures
        /// the mouse. In that case the drag is abandoned without applying the pending step or the
        /// table command, and the guide line is hidden.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            if (mouseDown)
            {
                if (RulerSizerViewModel != null)
                    RulerSizerViewModel.Visible = false;
                mouseDown = false;
                mousePrevPos = null;
                mouseDownPos = null;
            }
        }

        /// <summary>
        /// Both overloads return the position relative to the given element, so the handlers read
        /// points in the same coordinate space that the hit geometry was built in.
        /// </summary>
        protected Point GetPosition(MouseEventArgs e, IInputElement sender)
        {
            return e.GetPosition(sender);
        }
        protected Point GetPosition(MouseButtonEventArgs e, IInputElement sender)
        {
            return e.GetPosition(sender);
        }

        /// <summary>
        /// Starts a drag if the press hits a handle: it records the press point, captures the mouse
        /// so moves outside the control still arrive, and makes a zero-length MoveThumb call so the
        /// handle's updateAction runs once at the start.
        /// </summary>
        void PixelRuler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDown = false;
            trackingObject = null;
            mousePrevPos = GetPosition(e, (IInputElement)sender);
            if (mousePrevPos != null)
            {
                mouseDownPos = mousePrevPos;
                var selectedThumb = getSelectedThumb(mousePrevPos.Value);
                if (selectedThumb != null)
                {
                    // In text-box mode a press on a margin handle is ignored, so no drag begins
                    // and no capture is taken.
                    if (UseTextBox)
                    {
                        if (selectedThumb.type == DragThumbs)
                        {
                            if (selectedThumb.index == (int)ThumbItem.EndMargin || selectedThumb.index == (int)ThumbItem.StartMargin)
                                return;
                        }
                    }
                
                    trackingObject = selectedThumb;
                    var thumbItemData = ThumbItems[selectedThumb.type][selectedThumb.index];
                    // Stores how far from the handle's recorded location the user grabbed it.
                    trackingObjectOriginMouseDelta = mousePrevPos.Value - new Point(thumbItemData.location.X, thumbItemData.location.Y);
                    mouseDown = true;
                    tip.IsOpen = false;
                    CaptureMouse();
                    if (trackingObject != null)
                    {
                        // The event is marked handled only when the handle's updateAction accepted
                        // the zero-length move.
                        e.Handled = MoveThumb(trackingObject, 0);
                    }
                    // Shows the dashed guide line at the grabbed handle, because mousePrevPos is
                    // set and the line is still hidden.
                    DragDashedRulerLine(0);
                }
            }
        }

        /// <summary>
        /// Reads the current modifier state directly, so OnRender sees Alt even when no key event
        /// reached this control.
        /// </summary>
        bool IsAltKeyDown()
        {
            return Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
        }

        /// <summary>
        /// With Alt held, WPF reports the key as Key.System and puts the real key in SystemKey.
        /// Releasing Alt leaves arrow mode and redraws.
        /// </summary>
        void PixelRuler_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    if (AltMode)
                    {
                        AltMode = false;
                        InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Pressing Alt switches to arrow mode only while a drag is in progress; outside a drag it
        /// keeps AltMode false.
        /// </summary>
        void PixelRuler_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    AltMode = mouseDown;
                    if (AltMode)
                    {
                        InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Scans the handle groups from index 0 upward and each group in list order, returning the
        /// first handle whose geometry contains the point. A drag handle therefore wins over a
        /// table handle at the same place. Groups refused by CanInteractWithControl and handles not
        /// drawn yet are skipped.
        /// </summary>
        ThumbObject getSelectedThumb(Point mousePos)
        {
            //Check different thumbs. Higher number has higher priority.
            for (int i = 0; i < ThumbItems.Count; i++)
            {
                if (CanInteractWithControl(i))
                {
                    foreach (var itemData in ThumbItems[i])
                    {
                        if (itemData.itemGeometry != null)
                        {
                            if (itemData.itemGeometry.FillContains(mousePos))
                                return new ThumbObject { type = i, index = itemData.index };
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Movement along the ruler axis only: X for horizontal rulers, Y for vertical ones. The
        /// perpendicular component is ignored.
        /// </summary>
        double GetMouseDelta(Point mouseNew, Point mouseOld)
        {
            double delta = 0;
            if (IsHorizontal)
            {
                delta = mouseNew.X - mouseOld.X;
            }
            else
            {
                delta = mouseNew.Y - mouseOld.Y;
            }
            return delta;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PixelRulerAutomationPeer(this);
        }
        /// <summary>
        /// Clips drawing to the control's bounds, extended by the half-pixel offset so the right
        /// and bottom border lines are not cut off.
        /// </summary>
        protected void PushClipSelf(DrawingContext drawingContext)
        {
            drawingContext.PushClip(new RectangleGeometry(new Rect(0, 0, ActualWidth + pixelOffset, ActualHeight + pixelOffset)));
            hasPushClip = true;
        }

        protected void PopClipSelf(DrawingContext drawingContext)
        {
            if (hasPushClip)
                drawingContext.Pop();
            hasPushClip = false;
        }


        /// <summary>
        /// Mirrors the drawing around the page's center, x = PageStart + Length / 2, by
        /// translating, flipping X and translating back. With PageStart 20 and Length 800 the axis
        /// is 420, so x = 30 is drawn at 810, the same result MirrorPoint gives for hit geometry.
        /// </summary>
        protected void PushRightToLeft(DrawingContext drawingContext)
        {
            if (FlipRightToLeft)
            {
                double margin = PageStart + Length / 2;
                Matrix matrix1 = new Matrix(1, 0, 0, 1, -margin, 0);
                Matrix matrix2 = new Matrix(-1, 0, 0, 1, 0, 0);
                Matrix matrix3 = new Matrix(1, 0, 0, 1, margin, 0);

                drawingContext.PushTransform(new MatrixTransform(matrix1 * matrix2 * matrix3));
                hasMirrorTransform = true;
            }
        }

        protected void PopRightToLeft(DrawingContext drawingContext)
        {
            if (hasMirrorTransform)
                drawingContext.Pop();
            hasMirrorTransform = false;
        }

        /// <summary>
        /// The pens and brushes are created on the first render only; later renders and other ruler
        /// instances reuse the same objects.
        /// </summary>
        private void InitDrawingPens()
        {
            if (InnerMarksPen == null)
            {
                InnerMarksPen = new Pen(new SolidColorBrush(new Color()
                {
                    A = 255,
                    R = 0x88,
                    G = 0x88,
                    B = 0x88,
                }), 1);
                InnerMarksPen.StartLineCap = PenLineCap.Square;
                InnerMarksPen.EndLineCap = PenLineCap.Square;

                var newBrush = new SolidColorBrush(new Color()
                {
                    A=255,
                    R = 0xc5,
                    G = 0xc5,
                    B = 0xc5,
                });

                NumberMarksPen = new Pen(newBrush, 1);
                NumberMarksPen.StartLineCap = PenLineCap.Square;
                NumberMarksPen.EndLineCap = PenLineCap.Square;

                BorderPen = new Pen(newBrush, 1);
                BorderPen.StartLineCap = PenLineCap.Square;
                BorderPen.EndLineCap = PenLineCap.Square;

                ThumbBorderPen = new Pen(new SolidColorBrush(new Color()
                {
                    A = 255,
                    R = 0x88,
                    G = 0x88,
                    B = 0x88,
                }), 1);
                ThumbBorderPen.StartLineCap = PenLineCap.Square;
                ThumbBorderPen.EndLineCap = PenLineCap.Square;

                var newBrushDarker = new SolidColorBrush(new Color()
                {
                    A=255,
                    R = 0x4D,
                    G = 0x4D,
                    B = 0x4D,
                });

                ArrowsPen = new Pen(newBrushDarker, 1);
                ArrowsPen.StartLineCap = PenLineCap.Square;
                ArrowsPen.EndLineCap = PenLineCap.Square;

                DragTablePen = new Pen(newBrushDarker, 1);
                DragTablePen.DashStyle = DashStyles.Dot;
                DragTablePen.StartLineCap = PenLineCap.Square;
                DragTablePen.EndLineCap = PenLineCap.Square;

                brushWhiteFill = new SolidColorBrush(new Color()
                {
                    A=255,
                    R = 0xF9,
                    G = 0xF9,
                    B = 0xF9,
                });
                brushDarkFill = new SolidColorBrush(new Color()
                {
                    A=255,
                    R = 0xD4,
                    G = 0xD4,
                    B = 0xD4,
                });
                brushThumbFill = new SolidColorBrush(new Color()
                {
                    A=255,
                    R = 0xF4,
                    G = 0xF4,
                    B = 0xF4,
                });
                // The darkest fill reuses the arrow pen's brush, so arrow outlines and fills have
                // the same color.
                brushMoreDarkFill = newBrushDarker;
            }
        }

        /// <summary>
        /// Thickness of the ruler across its axis: the height of a horizontal ruler or the width of
        /// a vertical one.
        /// </summary>
        public double GetMarkMaxLength()
        {
            double markMaxLength = this.Height;
            if (IsHorizontal)
            {
                markMaxLength = this.Height;
            }
            else
            {
                markMaxLength = this.Width;
            }
            return markMaxLength;
        }

        /// <summary>
        /// Converts the scale length, zero point and margins into display units and chooses tick
        /// spacing for the unit and for the available pixel length. The zero point is the start
        /// margin plus the start gutter, or the text box's left edge when one is set.
        /// </summary>
        protected void GetPropertyValuesInLocalUnits(double offset, out double ScaleLengthUserUnits, out double ScaleZeroPositionUserUnits, out double StartMarginUserUnits, out double EndMarginUserUnits)
        {
            ScaleLengthUserUnits = ScaleLength;

            // In left-to-right the numbering zero is ScaleZeroPosition. In right-to-left it is the
            // start margin, which through the property swap reads the end-margin property.
            double startMarginInPx = ScaleZeroPosition;
            if (FlipRightToLeft)
            {
                startMarginInPx = StartMargin;
            }

            ScaleZeroPositionUserUnits = startMarginInPx + StartGutter;
            StartMarginUserUnits = StartMargin + StartGutter;
            EndMarginUserUnits = EndMargin + EndGutter;

            if (ValueConverter != null)
            {
                ScaleLengthUserUnits = (double)ValueConverter.Convert(ScaleLength, typeof(double), null, null);
                ScaleZeroPositionUserUnits = (double)ValueConverter.Convert(startMarginInPx + StartGutter, typeof(double), null, null);
                StartMarginUserUnits = (double)ValueConverter.Convert(StartMargin + StartGutter, typeof(double), null, null);
                // With a text box the scale counts from the box's edge: offset is -PageStart, so a
                // box left at 220 px with PageStart 20 gives 200 px, which on an 800 px track with
                // ScaleLength 12000 is 3000 units before conversion. In right-to-left the distance
                // is measured from the box's right edge.
                if (TextBoxRectangle != null)
                {
                    var left = TextBoxRectangle.Value.Left + offset;
                    if (FlipRightToLeft)
                    {
                        left = Length - TextBoxRectangle.Value.Right - offset;
                    }
                    ScaleZeroPositionUserUnits = (double)ValueConverter.Convert(left / Length * ScaleLength, typeof(double), null, null); ; ;
                }

                EndMarginUserUnits = (double)ValueConverter.Convert(EndMargin + EndGutter, typeof(double), null, null);

                // Spacing per display unit: NumbersStep places numbers, Step places longer ticks
                // and SmallStep places every tick.
                if (ValueConverter.UserDisplayValueType == UnitType.Inch)
                {
                    NumbersStep = 1;
                    Step = 0.5;
                    SmallStep = 0.1;
                }
                else if (ValueConverter.UserDisplayValueType == UnitType.Centimeter)
                {
                    NumbersStep = 1;
                    Step = 0.5;
                    SmallStep = 0.25;
                }
                else if (ValueConverter.UserDisplayValueType == UnitType.Millimeter)
                {
                    NumbersStep = 10;
                    Step = 5;
                    SmallStep = 1;
                }
                else if (ValueConverter.UserDisplayValueType == UnitType.Pica)
                {
                    NumbersStep = 36;
                    Step = 36;
                    SmallStep = 6;
                }
                else
                {
                    NumbersStep = 10;
                    Step = 5;
                    SmallStep = 1;
                }

                // Short rulers get sparser ticks. Example: centimeters on a 300 px ruler take the
                // second branch, so NumbersStep becomes 2, Step 1 and SmallStep 1, giving a tick
                // and a number at every second centimeter.
                if (Length < 175)
                {
                    NumbersStep = NumbersStep * 3;
                    Step = Step * 3;
                    SmallStep = Step;
                }
                else if (Length < 350)
                {
                    NumbersStep = NumbersStep * 2;
                    Step = Step * 2;
                    SmallStep = Step;
                }
                else if (Length < 510)
                {
                    SmallStep = Step;
                }
                else if (ValueConverter.UserDisplayValueType == UnitType.Millimeter && Length < 1510)
                {
                    SmallStep = Step;
                }
            }
            else
            {
                // Without a converter, steps of 10, 5 and 1 are used in raw scale units.
                NumbersStep = 10;
                Step = 5;
                SmallStep = 1;
            }
        }

        /// <summary>
        /// Removes the balloon pane's share of the pixels. Example: Length 1000, ScaleLength 12000
        /// and BalloonPaneWidth 3000 give 1000 × 12000 / 15000 = 800 px for the page.
        /// </summary>
        protected double GetPageLength()
        {
            //eliminate the area for the BalloonPane
            double coefRuler = Length / (ScaleLength + BalloonPaneWidth);
            double pageLength = Length - BalloonPaneWidth * coefRuler;

            return pageLength;
        }

        /// <summary>
        /// Draws the ruler in this order: clip and mirror, compute display values, paint the
        /// background and margin rectangles and the margin handles (or arrows in Alt mode), then
        /// tick marks, then table handles for a vertical ruler. The pushes are undone in reverse
        /// order in the finally block, and tooltips are refreshed after the drawing.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // AltMode is recomputed on every render from the live modifier state, so it stays
            // correct even if a key event was missed.
            AltMode = mouseDown && IsAltKeyDown();
            // Zero or negative lengths would divide by zero in every pixel conversion, so nothing
            // is drawn. No push has happened yet, so nothing needs popping.
            if ((ScaleLength <= 0) || (Length <= 0))
            {
                return;
            }

            PushClipSelf(drawingContext);
            PushRightToLeft(drawingContext);

            try
            {
                InitDrawingPens();

                pixelOffset = 0.5;

                double pageLength = GetPageLength();

                //Text marks offset in pixels
                double lengthOffset = -ScrollOffset + PageStart;
                // Under the mirror transform the page's start is drawn from the other side, so the
                // offset adds the scroll amount and the balloon pane's pixel width instead of
                // subtracting the scroll.
                if (FlipRightToLeft)
                {
                    double coefRuler = Length / (ScaleLength + BalloonPaneWidth);
                    lengthOffset = ScrollOffset + PageStart + BalloonPaneWidth * coefRuler;
                }

                double ScaleLengthUserUnits;
                double ScaleZeroPositionUserUnits;
                double StartMarginUserUnits;
                double EndMarginUserUnits;
                GetPropertyValuesInLocalUnits(-PageStart, out ScaleLengthUserUnits, out ScaleZeroPositionUserUnits, out StartMarginUserUnits, out EndMarginUserUnits);

                double MarkLength = GetMarkMaxLength();

                base.OnRender(drawingContext);

                // Margin positions in page pixels. Example: an 800 px page, ScaleLengthUserUnits
                // 8.5 and margins of 1 and 1 give lMargin 94.1 and rMargin 705.9.
                double lMargin = StartMarginUserUnits * pageLength / ScaleLengthUserUnits;
                double rMargin = pageLength - (EndMarginUserUnits * pageLength / ScaleLengthUserUnits);
                // With a text box, its edges replace the page margins, measured from PageStart. In
                // right-to-left they are mirrored within Length.
                if (TextBoxRectangle != null)
                {
                    lMargin = TextBoxRectangle.Value.Left - PageStart;
                    rMargin = TextBoxRectangle.Value.Right - PageStart;
                    if (FlipRightToLeft)
                    {
                        rMargin = Length - (TextBoxRectangle.Value.Left - PageStart);
                        lMargin = Length - (TextBoxRectangle.Value.Right - PageStart);
                    }
                }

                // The band runs from 4 px below the top to 10 px above the bottom edge. A 24 px
                // ruler gives top 4, bottom 14, SegmentLength 10 and center 9.
                double topRuler = 4;
                double bottomRuler = MarkLength - 10;
                SegmentLength = MarkLength - 10 - topRuler;
                double center = (bottomRuler + topRuler) / 2;

                DrawMainScaleRectangles(drawingContext, pageLength, lengthOffset, lMargin, rMargin, topRuler, bottomRuler, ScaleLengthUserUnits);

                if (!AltMode)
                {
                    RenderScaleMarks(drawingContext, ScaleLengthUserUnits, ScaleZeroPositionUserUnits, MarkLength, pageLength, lengthOffset, topRuler, bottomRuler, center);
                }

                // Only vertical rulers draw row-border handles here. Each border gets a handle
                // whose position in ThumbItems matches its position in CellBoxesList, and the
                // handle's tag keeps the border info for later use.
                if (HasTable && IsVertical)
                {
                    bool first = true;
                    int count = 0;
                    foreach (var item in CellBoxesList)
                    {
                        var pos = item.Position;
                        first = (item.border == RulerBorder.Left) || (item.border == RulerBorder.Top);
                        var rt = DrawTableBorderThumb(first, lengthOffset, topRuler, bottomRuler, pageLength, ScaleLengthUserUnits, pos);
                        var handlePosition = new Point(rt.Bounds.Left, rt.Bounds.Top);
                        DrawTableBorderThumbGeometry(drawingContext, count, handlePosition, rt);

                        ThumbItems[TableThumbs][count].tag = item;
                        count++;
                    }
                }
            }
            finally
            {
                PopRightToLeft(drawingContext);
                PopClipSelf(drawingContext);
            }
            // Runs after the drawing so a direction change made since the last render is reflected
            // in the margin tooltips.
            UpdateThumbTooltip();
        }

        /// <summary>
        /// Draws a tick every SmallStep display units across the scale, counting outward in both
        /// directions from the numbering zero. Ticks at the exact ends of the page are left out.
        /// </summary>
        protected virtual void RenderScaleMarks(DrawingContext drawingContext, double ScaleLengthUserUnits, double ScaleZeroPositionUserUnits, double MarkLength, double length, double lengthOffset, double topRuler, double bottomRuler, double center)
        {
            // Inside a table the numbering zero moves to the first cell's content edge: the first
            // border's position plus its after-margin, or in right-to-left the last border
            // measured from the far end plus its before-margin.
            if (HasTable)
            {
                double startMargin;
                if (FlipRightToLeft)
                {
                    var firstBorder = CellBoxesList.Last();
                    startMargin = ScaleLength - firstBorder.Position + firstBorder.MarginBefore;
                }
                else
                {
                    var firstBorder = CellBoxesList.First();
                    startMargin = firstBorder.Position + firstBorder.MarginAfter;
                }
                ScaleZeroPositionUserUnits = (double)ValueConverter.Convert(startMargin, typeof(double), null, null);
            }

            // The loop starts at the tick nearest the page start, and each tick lands at (dUnit +
            // zero) × length / scale. Example: zero 2.54 and SmallStep 0.25 give counter 10 and
            // ret 0.04, so dUnit runs from -2.5 and the first tick falls 0.04 units into the page,
            // while dUnit 0 falls on the zero itself.
            int counter = (int)Math.Round(ScaleZeroPositionUserUnits / SmallStep, 0);
            double ret = ScaleZeroPositionUserUnits - counter * SmallStep;
            for (double dUnit = -counter * SmallStep; dUnit < (ScaleLengthUserUnits - counter * SmallStep); dUnit = dUnit + SmallStep)
            {
                double markPosition = (dUnit + counter * SmallStep + ret) * length / ScaleLengthUserUnits;
                // Ticks that fall on or outside the page edges are skipped, so the ends show only
                // the border rectangle.
                if (markPosition <= 0 || markPosition >= length)
                    continue;
                bool shouldDrawNumber = DrawScaleMarks(drawingContext, lengthOffset, topRuler, bottomRuler, center, dUnit, markPosition);
                if (shouldDrawNumber && dUnit < length)
                {
                    DrawNumberMarks(drawingContext, MarkLength, lengthOffset, center, dUnit, markPosition);
                }
            }
        }

        /// <summary>
        /// Paints a table-border handle and stores its hit rectangle, location, the border move
        /// action and a tooltip in the table group at the given position. The group grows as
        /// needed, because CellBoxesListChanged leaves it empty.
        /// </summary>
        protected void DrawTableBorderThumbGeometry(DrawingContext drawingContext, int item, Point origin, DrawingGroup drawing)
        {
            drawingContext.DrawDrawing(drawing);

            while (ThumbItems[TableThumbs].Count <= item)
            {
                ThumbItems[TableThumbs].Add(new ThumbItemData());
            }

            ThumbItems[TableThumbs][item].type = TableThumbs;
            ThumbItems[TableThumbs][item].index = item;
            ThumbItems[TableThumbs][item].itemGeometry = new RectangleGeometry(drawing.Bounds);
            ThumbItems[TableThumbs][item].location = origin;

            // Each table handle shares MoveTableBorder, which reads the tracked handle from the
            // drag state rather than from its own entry.
            ThumbItems[TableThumbs][item].updateAction = MoveTableBorder;
            if (IsHorizontal)
                ThumbItems[TableThumbs][item].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TableColumBorder");
            else
                ThumbItems[TableThumbs][item].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TableRowBorder");

        }
        int GetTableThumbIndex(ThumbObject trackingObj)
        {
            return trackingObj.index;
        }

        /// <summary>
        /// Called through updateAction on every drag step and once more on release. During the drag
        /// it only checks that the total movement stays between the neighboring borders; after
        /// release, when mouseDown is already false, it executes MoveTableBorderCommand with the
        /// whole drag distance.
        /// </summary>
        bool MoveTableBorder(double delta)
        {
            //horizontal action is for move - so mouseDownDelta is used to
            //be sure that the border tooltip is updated in runtime
            if (!mouseDown)
            {

                //delta is a distance between the mouse position on mouse down and the mouse position while mouse is down.
                //use the first time (on mouse down)
                if (MoveTableBorderCommand != null && trackingObject != null)
                {
                    double idx = GetTableThumbIndex(trackingObject);
                    // Converts the total drag in pixels to scale units in the same way as
                    // MoveThumb, then negates it in right-to-left so the command receives logical
                    // movement.
                    var ddelta = mouseDownDelta / Length * (ScaleLength + BalloonPaneWidth);

                    ddelta = FlipDeltaIfRightToLeft(ddelta);
                    MoveTableBorderCommand.Execute(new ТableResizeBorderArg { BorderIndex = (int)idx, Delta = ddelta, VerticalBorder = IsHorizontal });
                }
            }
            else // User is doing a drag, so we won't apply the change. Only show a line where the table will resize, just to see how that would look like
            {
                // On a vertical ruler a downward drag is accepted without checking the neighbors.
                if ((IsVertical) && (mouseDownDelta > 0))
                {
                    return true;
                }

                var tableThumbDragRange = GetTableThumbDragRange();
                var min = tableThumbDragRange.Item1;
                var max = tableThumbDragRange.Item2;

                // The handle's recorded location does not change while dragging, since it is
                // rebuilt only by rendering, so adding the total drag from the press gives the
                // proposed new position.
                var newLocation = GetThumbLocation(TrackingThumb) + mouseDownDelta;
                if (newLocation.IsBetween(min, max))
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        (double, double) GetTableThumbDragRange()
        {
            // Returns the pixel range the tracked table handle may move within: from just past the
            // previous border to just before the next one, each shortened by the cell margins on
            // both sides. A missing neighbor leaves that side unbounded.
            var tableThumbs = ThumbItems[TableThumbs];
            ThumbItemData previousThumb = null, nextThumb = null;
            var currentThumb = TrackingThumb;
            var currentThumbIndex = tableThumbs.IndexOf(currentThumb);
            double prevMarginization = 0;
            double nextMarginization = 0;

            // In right-to-left the handle before this one in the list lies after it on screen, so
            // the neighbor indices are flipped.
            var previousThumbIndex = currentThumbIndex + (int)FlipDeltaIfRightToLeft(-1);
            var nextThumbIndex = currentThumbIndex + (int)FlipDeltaIfRightToLeft(1);

            if (previousThumbIndex.IsBetween(0, tableThumbs.Count - 1))
            {
                previousThumb = tableThumbs[previousThumbIndex];
                if (FlipRightToLeft)
                    prevMarginization = CellBoxesList[currentThumbIndex].MarginAfter + CellBoxesList[previousThumbIndex].MarginBefore;
                else
                    prevMarginization = CellBoxesList[currentThumbIndex].MarginBefore + CellBoxesList[previousThumbIndex].MarginAfter;
            }

            if (nextThumbIndex.IsBetween(0, tableThumbs.Count - 1))
            {
                nextThumb = tableThumbs[nextThumbIndex];
                if (FlipRightToLeft)
                    nextMarginization = -(CellBoxesList[currentThumbIndex].MarginAfter + CellBoxesList[nextThumbIndex].MarginBefore);
                else
                    nextMarginization = -(CellBoxesList[currentThumbIndex].MarginBefore + CellBoxesList[nextThumbIndex].MarginAfter);
            }

            // Margin sums are converted from scale units to pixels. Example: margins 108 + 108 =
            // 216 with Length 800 and ScaleLength 12000 give 14.4 px, so the handle must stay 14.4
            // px past the previous border.
            var prevMarginLocInPixel = TwipsToPixels(prevMarginization);
            var nextMarginLocInPixel = TwipsToPixels(nextMarginization);

            // double.MinValue and double.MaxValue stand for "no neighbor", so the first and last
            // borders are limited on one side only.
            return (previousThumb != null ? GetThumbLocation(previousThumb) + prevMarginLocInPixel : double.MinValue, nextThumb != null ? GetThumbLocation(nextThumb) + nextMarginLocInPixel : double.MaxValue);
        }

        //Returns a list of rectangles with arrows to be drawn.
        protected virtual List<RulerArrowInfo> GetArrowStops(double lengthOffset, double length, double unitsToPixels)
        {
            // Collects the page-relative pixel positions of every handle that has an updateAction,
            // adds 0 and the page length, rounds them to whole pixels, removes duplicates and
            // sorts them. Each pair of neighbors becomes one arrow segment. Example: handles at
            // 100 and 700 on an 800 px page give segments 0–100, 100–700 and 700–800.
            int int_length = Convert.ToInt32(length);
            int[] stopsArray = new int[2] { 0, int_length };

            //takes all ThumbItems, which have updateAction !=null, makes a union resulting in a unique sequences of values, 
            //and adds the start and the end of the ruler

            var stopsList = ThumbItems[TableThumbs].Union(ThumbItems[DragThumbs]).Where(x => x.updateAction != null).Select(x => Convert.ToInt32(GetThumbLocation(x) - lengthOffset)).Union(stopsArray).Distinct().ToList();

            stopsList.Sort();

            List<RulerArrowInfo> arrowStops = new List<RulerArrowInfo>();

            int stopsListIndex = 0;
            // Consecutive stops are paired, so n distinct stops yield n - 1 segments, and a list
            // holding only the two ends gives a single segment.
            for (int stopIndex = 1; stopIndex < stopsList.Count; stopIndex++)
            {
                arrowStops.Add(new RulerArrowInfo(stopsList[stopsListIndex], stopsList[stopIndex], brushDarkFill));
                stopsListIndex++;
            }

            return arrowStops;
        }

        /// <summary>
        /// Callers always describe rectangles in horizontal terms. For a vertical ruler the
        /// rectangle is transposed, position and size, so one drawing path serves both
        /// orientations.
        /// </summary>
        protected void DrawRectangleInDirection(DrawingContext drawingContext, Brush brush, Pen pen, Rect rect)
        {
            if (IsVertical)
            {
                rect = new Rect(rect.TopLeft.Y, rect.TopLeft.X, rect.Height, rect.Width);
            }
            drawingContext.DrawRectangle(brush, pen, rect);
        }

        /// <summary>
        /// Same transposition, but the rectangle is returned as a drawing group so it can be
        /// combined with others and its bounds reused for hit-testing.
        /// </summary>
        protected DrawingGroup DrawRectangleInDirection(Brush brush, Pen pen, Rect rect)
        {
            if (IsVertical)
            {
                rect = new Rect(rect.TopLeft.Y, rect.TopLeft.X, rect.Height, rect.Width);
            }
            DrawingGroup thumbdrawingGroup = new DrawingGroup();
            GeometryDrawing geoDrawing = new GeometryDrawing(brush, pen, new RectangleGeometry(rect));

            thumbdrawingGroup.Children.Add(geoDrawing);

            return thumbdrawingGroup;
        }

        /// <summary>
        /// Paints the dark ruler band over the whole page length and the white working area: one
        /// rectangle between the margins, or one per table cell between its content edges. It then
        /// draws the Alt-mode arrows and the edge line, and records both margin handles.
        /// </summary>
        void DrawMainScaleRectangles(DrawingContext drawingContext, double length, double lengthOffset, double lMargin, double rMargin, double topRuler, double bottomRuler, double ScaleLengthUserUnits)
        {
            Rect rulerRect = new Rect();
            Rect pageRect = new Rect();
            // Coordinates are cut to whole pixels and then shifted by half a pixel so one-pixel
            // borders stay sharp.
            rulerRect = new Rect(new Point((int)lengthOffset + pixelOffset, (int)topRuler + pixelOffset), new Point((int)(length + lengthOffset) + pixelOffset, (int)bottomRuler + pixelOffset));
            pageRect = new Rect(new Point((int)(lMargin + lengthOffset) + pixelOffset, (int)topRuler + pixelOffset), new Point((int)(rMargin + lengthOffset) + pixelOffset, (int)bottomRuler + pixelOffset));

            // A transparent brush is hit-testable in WPF, so this invisible rectangle makes the
            // full thickness of the ruler receive mouse events, not only the painted band.
            Rect rulerRectHolder = new Rect(rulerRect.TopLeft, new Size(rulerRect.Width, this.ActualHeight));

            DrawRectangleInDirection(drawingContext, Brushes.Transparent, new Pen(null, 0), rulerRectHolder);
            DrawRectangleInDirection(drawingContext, brushDarkFill, BorderPen, rulerRect);
            if (CellBoxesList == null || CellBoxesList.Count == 0)
                DrawRectangleInDirection(drawingContext, brushWhiteFill, BorderPen, pageRect);
            else
            {
                double prevmargin = 0;
                // Left or top borders open a cell at their content edge (position + after-margin).
                // Every other border closes the open cell at position - before-margin, draws it in
                // white, and then opens the next one.
                foreach (var item in CellBoxesList)
                {
                    if ((item.border == RulerBorder.Left) || (item.border == RulerBorder.Top))
                    {
                        prevmargin = (double)ValueConverter.Convert(item.Position + item.MarginAfter, typeof(double), null, null); ;
                    }
                    else
                    {
                        var x1 = prevmargin * length / ScaleLengthUserUnits;
                        var x2 = ((double)ValueConverter.Convert(item.Position - item.MarginBefore, typeof(double), null, null)) * length / ScaleLengthUserUnits;
                        // A cell narrower than zero, where the margins overlap, is not drawn; a
                        // one-pixel-wide cell is still drawn.
                        if (x2 - x1 + 1 > 0)
                        {
                            var r = new Rect((int)x1 + lengthOffset + pixelOffset, (int)topRuler + pixelOffset, (int)(x2 - x1 + 1), (int)(bottomRuler - topRuler));
                            r = MirrorRectIfRightToLeft(r);
                            if (FlipRightToLeft)
                            {
                                //correction for wrong right to left flipping 
                                r.Offset(-r.Width, 0);
                            }
                            DrawRectangleInDirection(drawingContext, brushWhiteFill, BorderPen, r);
                        }
                        prevmargin = (double)ValueConverter.Convert(item.Position + item.MarginAfter, typeof(double), null, null);
                    }
                }
            }
            // In arrow mode the distances between handles are drawn inside the band instead of the
            // scale marks, which OnRender skips.
            if (AltMode)
            {
                List<RulerArrowInfo> arrowStops = GetArrowStops(lengthOffset, length, length / ScaleLength);
                DrawArrowList(drawingContext, length, lengthOffset, (topRuler + bottomRuler) / 2, arrowStops, ScaleLengthUserUnits);
            }
            // When the page begins left of the visible area, a border line is drawn at the
            // control's edge so the band does not look open there.
            if (lengthOffset < 0 && rulerRect.Right > 0)
            {
                DrawLineInDirection(drawingContext, 0, topRuler, 0, bottomRuler, BorderPen);
            }
            // Both handles are recorded on every render, so their hit areas follow margin changes
            // made while dragging.
            DrawPageMarginThumb(ThumbItem.StartMargin, lengthOffset, lMargin, topRuler, bottomRuler);
            DrawPageMarginThumb(ThumbItem.EndMargin, lengthOffset, rMargin, topRuler, bottomRuler);
        }

        /// <summary>
        /// Records a margin handle's hit area, a strip 2 px either side of the margin position, and
        /// its location. The horizontal hit area is mirrored by hand because mouse positions are
        /// not affected by the mirror transform the drawing uses.
        /// </summary>
        void DrawPageMarginThumb(ThumbItem thumbID, double lengthOffset, double rMargin, double topRuler, double bottomRuler)
        {
            Geometry thumbGeometry = null;
            Rect r1 = new Rect();
            if (IsHorizontal)
            {
                // Rect built from two points normalizes their order, so mirroring both corners,
                // which swaps left and right, still produces a valid rectangle.
                r1 = new Rect(MirrorPointIfRightToLeft(new Point((int)(rMargin + lengthOffset - 2) - pixelOffset, (int)topRuler + pixelOffset)), MirrorPointIfRightToLeft(new Point((int)(rMargin + lengthOffset + 2) + pixelOffset, (int)bottomRuler + pixelOffset)));//position of the page margins
                ThumbItems[DragThumbs][(int)thumbID].location = MirrorPointIfRightToLeft(new Point(rMargin + lengthOffset, topRuler));
            }
            else
            {
                r1 = new Rect(new Point((int)topRuler + pixelOffset, (int)(rMargin + lengthOffset - 2) - pixelOffset), new Point((int)bottomRuler + pixelOffset, (int)(rMargin + lengthOffset + 2) + pixelOffset));//position of the page margins
                ThumbItems[DragThumbs][(int)thumbID].location = new Point(topRuler, rMargin + lengthOffset);
            }
            thumbGeometry = new RectangleGeometry(r1);
            ThumbItems[DragThumbs][(int)thumbID].itemGeometry = thumbGeometry;
        }

        /// <summary>
        /// Returns a dark rectangle covering a width starting at the given position, both converted
        /// to pixels and inset one pixel from the band's top and bottom. Nothing is added when the
        /// converted width is zero or negative.
        /// </summary>
        protected virtual DrawingGroup ClearTableBorderMargin(bool first, double lengthOffset, double topRuler, double bottomRuler, double length, double scaleLengthUserUnits, double start, double width)
        {
            DrawingGroup renderedthumbGroup = new DrawingGroup();
            int height = (int)(bottomRuler - topRuler);
            var x1 = ((double)ValueConverter.Convert(start, typeof(double), null, null)) * length / scaleLengthUserUnits;
            var w1 = ((double)ValueConverter.Convert(width, typeof(double), null, null)) * length / scaleLengthUserUnits;
            if (w1 > 0)
            {
                Rect emptyRect = new Rect((int)(x1 + lengthOffset) + pixelOffset, (int)(topRuler + 1) + pixelOffset, (int)w1, (height - 2));
                renderedthumbGroup.Children.Add(DrawRectangleInDirection(brushDarkFill, null, emptyRect));
            }
            return renderedthumbGroup;
        }

        /// <summary>
        /// Builds a table-border handle centered on the border: a 10×12 px box with a 5×6 px square
        /// in its top-left quarter and another in its bottom-right quarter. The group's bounds
        /// later become the handle's hit rectangle.
        /// </summary>
        protected virtual DrawingGroup DrawTableBorderThumb(bool first, double lengthOffset, double topRuler, double bottomRuler, double length, double scaleLengthUserUnits, double start)
        {
            DrawingGroup renderedthumbGroup = new DrawingGroup();
            double center = (bottomRuler + topRuler) / 2;
            int thumbRadius = 6;
            var x1 = ((double)ValueConverter.Convert(start, typeof(double), null, null)) * length / scaleLengthUserUnits;
            // With thumbRadius 6 the box starts 5 px before the border and is 2 × 6 - 2 = 10 px
            // wide and 12 px tall, centered vertically on the band.
            var thumbRect = new Rect((int)(x1 + lengthOffset - thumbRadius + 1) + pixelOffset, (int)(center - thumbRadius) + pixelOffset, (int)(2 * thumbRadius - 2), (int)(2 * thumbRadius));

            renderedthumbGroup.Children.Add(DrawRectangleInDirection(brushDarkFill, ThumbBorderPen, thumbRect));

            thumbRect = new Rect(thumbRect.Left, thumbRect.Top, thumbRadius - 1, thumbRadius);
            renderedthumbGroup.Children.Add(DrawRectangleInDirection(brushDarkFill, ThumbBorderPen, thumbRect));

            thumbRect = new Rect(thumbRect.Left + thumbRadius - 1, thumbRect.Top + thumbRadius, thumbRadius - 1, thumbRadius);
            renderedthumbGroup.Children.Add(DrawRectangleInDirection(brushDarkFill, ThumbBorderPen, thumbRect));
            return renderedthumbGroup;
        }

        /// <summary>
        /// Draws each arrow segment at the band's center with its length as a label. The value is
        /// negative because it is computed as Start - End, but DrawNumberMarks shows its absolute
        /// value and appends the unit name.
        /// </summary>
        protected void DrawArrowList(
            DrawingContext drawingContext,
            double length,
            double lengthOffset,
            double vRulerCenter,
            List<RulerArrowInfo> arrowStops,
            double scaleLengthUserUnits
            )
        {

            double MarkLength = GetMarkMaxLength();

            Geometry arrow = null;
            for (int i = 0; i < arrowStops.Count; i++)
            {
                // Segments shorter than 4 px are skipped because the arrowheads alone are 4 px
                // long each.
                if (Math.Abs(arrowStops[i].Start - arrowStops[i].End) < 4)
                {
                    continue;
                }

                arrow = DrawArrowInDirection(drawingContext, (int)(arrowStops[i].Start + lengthOffset), (int)vRulerCenter, (int)(arrowStops[i].End + lengthOffset), (int)vRulerCenter);
                if (arrow != null)
                {
                    drawingContext.DrawGeometry(brushMoreDarkFill, ArrowsPen, arrow);
                    // Labels are drawn only on segments of 12 px or more, centered on the segment.
                    // Example: 100–700 px on an 800 px page with scale 8.5 reads 6.375 at 400 px.
                    if (Math.Abs(arrowStops[i].Start - arrowStops[i].End) >= 12)
                    {
                        DrawNumberMarks(
                            drawingContext,
                            MarkLength,
                            lengthOffset,
                            (int)vRulerCenter,
                            (arrowStops[i].Start - arrowStops[i].End) / length * scaleLengthUserUnits,
                            (int)((arrowStops[i].Start + arrowStops[i].End) / 2),
                            arrowStops[i].BrushColor,
                            true);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one tick and returns whether a number belongs at this position. The zero point
        /// gets neither. Values are rounded to three decimals before the modulo checks, so float
        /// drift from repeated addition of SmallStep does not miss multiples of Step or
        /// NumbersStep.
        /// </summary>
        protected bool DrawScaleMarks(DrawingContext drawingContext, double lengthOffset, double topRuler, double bottomRuler, double center, double dUnit, double markPosition)
        {
            if (Math.Round(dUnit, 3) == 0)
                    return false;

            double topMark = topRuler;
            double bottomMark = bottomRuler - 1;
            Pen drawPen = InnerMarksPen;

            // Ticks on a multiple of Step are drawn longer. Ticks on a multiple of NumbersStep
            // also get a number.
            bool shouldDrawNumber = Math.Round(dUnit, 3) % Step == 0;
            bool needNumber = Math.Round(dUnit, 3) % NumbersStep == 0;

            // Marks drawn from the top reach SegmentLength for Step ticks and half of it
            // otherwise.
            if (Marks == MarksLocation.Up)
            {
                topMark = topRuler;
                bottomMark = (shouldDrawNumber ? (SegmentLength) : (SegmentLength / 2));
            }
            if (Marks == MarksLocation.Down)
            {
                topMark = bottomRuler;
                bottomMark = (shouldDrawNumber ? (SegmentLength) : (SegmentLength * 1.5));
            }

            // In center mode numbered positions get two 3 px ticks, one at the top and one at the
            // bottom of the band, leaving room for the number. Other ticks are 2 px, or 6 px on a
            // Step, ending 3 px below the center.
            if (Marks == MarksLocation.Center)
            {
                int topLength = 2;
                if (shouldDrawNumber)
                {
                    topLength = 6;
                }
                if (needNumber)
                {
                    topMark = topRuler + 1;
                    bottomMark = topRuler + 4;
                    drawPen = NumberMarksPen;
                    DrawLineInDirection(drawingContext, (int)(markPosition + lengthOffset), (int)topMark, (int)(markPosition + lengthOffset), (int)bottomMark, drawPen);
                    topMark = bottomRuler - 1;
                    bottomMark = bottomRuler - 1 - 3;
                }
                else
                {
                    bottomMark = center + 3;
                    topMark = bottomMark - topLength;
                }
            }

            DrawLineInDirection(drawingContext, (int)(markPosition + lengthOffset), (int)topMark, (int)(markPosition + lengthOffset), (int)bottomMark, drawPen);
            return needNumber;
        }
        

        
        /// <summary>
        /// Returns the cached outline for a label string, building and storing it on first use. A
        /// different text height, for example after a DPI change, invalidates every cached
        /// geometry, because an outline's size depends on it.
        /// </summary>
        private Geometry GetTextGeometry (string str, FormattedText ft)
        {
            if (ft.Height != GeometryTextHeight)
            {
                _textGeometryList = new  Dictionary<string, Geometry>();
                GeometryTextHeight = ft.Height;
            }

            Geometry g;
            if (!_textGeometryList.TryGetValue(str, out g))
            {
                 g = ft.BuildGeometry (new Point (0, 0));
                _textGeometryList.Add(str, g);
            }
            return g;
        }
        /// <summary>
        /// Draws a label for the absolute value of dUnit at a tick position, optionally on a
        /// background rectangle and with the unit name appended. The text is drawn as geometry
        /// built from FormattedText so the cache can reuse it.
        /// </summary>
        protected void DrawNumberMarks(DrawingContext drawingContext, double MarkLength, double lengthOffset, double center, double dUnit, double markPosition,
            Brush background = null, bool appendUnits = false)
        {
            
            if (Math.Round(dUnit, 3) == 0)
                return;

            // Formatting and rounding follow the current user unit and the precision settings from
            // MeasureUnitsManager, not the ruler's converter.
            string str = MeasureUnitsManager.GetUnitDisplayString((float)Math.Abs(dUnit), MeasureUnitsManager.CurrentUserMeasureUnit, appendUnits,
                                    MeasureUnitsManager.RoundingPrecisionDecimals, MeasureUnitsManager.TypeOfRounding);

            FormattedText ft = new FormattedText(str,
                                                    System.Globalization.CultureInfo.CurrentCulture,
                                                    this.FlowDirection,
                                                    new Typeface("Arial"),
                                                    DipHelper.PtToDip(7),
                                                    Brushes.DimGray,
                                                    MiraLor.Utils.UIHelper.GetCurrentDPIScaleFactor());

            ft.SetFontWeight(FontWeights.Regular);
            ft.TextAlignment = TextAlignment.Center;

            double markPositionNumber = 0;
            double markPositionNumberOffset = 0;
            // The label sits at the bottom edge for Up marks, above the band's segment for Down
            // marks, and centered vertically in the band for Center marks.
            if (Marks == MarksLocation.Up)
            {
                markPositionNumber = (int)(markPosition);
                markPositionNumberOffset = MarkLength - ft.Height;
            }
            else if (Marks == MarksLocation.Down)
            {
                markPositionNumber = (int)(markPosition);
                markPositionNumberOffset = MarkLength - SegmentLength - ft.Height;
            }
            else if (Marks == MarksLocation.Center)
            {
                markPositionNumber = (int)markPosition;
                markPositionNumberOffset = center - ft.Height / 2 + 1;
            }

            // A vertical ruler draws the text rotated by -90°, which maps a point (x, y) to (y,
            // -x). The text is therefore placed at x = -position, so a label for position 120 at
            // offset 5 appears on screen at (5, 120) and reads bottom to top.
            if (IsVertical)
            {
                RotateTransform vRotateTransform = new RotateTransform();
                vRotateTransform.Angle = -90;
                drawingContext.PushTransform(vRotateTransform);
                if (background != null)
                {
                    drawingContext.DrawRectangle(background,
                                                null,
                                                new Rect(-(int)(markPositionNumber + lengthOffset + ft.Width / 2 + 1) - pixelOffset, (int)markPositionNumberOffset + pixelOffset, ft.Width + 2 + pixelOffset, ft.Height + pixelOffset));
                }

                var translateTransform = new MatrixTransform();
                // The whole drawing is already mirrored by PushRightToLeft, so the text gets a
                // second X flip that makes the glyphs readable again, while its position still
                // follows the mirrored scale.
                if (!FlipRightToLeft)
                {
                    translateTransform.Matrix = new Matrix(1, 0, 0, 1, -(int)(markPositionNumber + lengthOffset) - pixelOffset, (int)markPositionNumberOffset + pixelOffset);
                }
                else //the numbers not fliped in case of complex scripts
                {
                    translateTransform.Matrix = new Matrix(-1, 0, 0, 1, -(int)(markPositionNumber + lengthOffset) - pixelOffset, (int)markPositionNumberOffset + pixelOffset);
                }
                drawingContext.PushTransform(translateTransform);

                var myGeometry = GetTextGeometry(str,ft);
                drawingContext.DrawGeometry(Brushes.DimGray, null, myGeometry);

                drawingContext.Pop();
                drawingContext.Pop();
            }
            else// horizontal
            {
                // The background rectangle extends half the text width plus one pixel on each side
                // of the tick, matching the centered text alignment.
                Rect rect = new Rect((int)(markPositionNumber + lengthOffset - ft.Width / 2 - 1) + pixelOffset, (int)(markPositionNumberOffset) + pixelOffset, ft.Width + 2 + pixelOffset, ft.Height + pixelOffset);
                if (background != null)
                {
                    drawingContext.DrawRectangle(background, null, rect);
                }

                var translateTransform = new MatrixTransform();
                if (!FlipRightToLeft)
                {
                    translateTransform.Matrix = new Matrix(1, 0, 0, 1, (int)(markPositionNumber + lengthOffset) + pixelOffset, (int)markPositionNumberOffset + pixelOffset);
                }
                else//the numbers not fliped in case of complex scripts 
                {
                    translateTransform.Matrix = new Matrix(-1, 0, 0, 1, (int)(markPositionNumber + lengthOffset) + pixelOffset, (int)markPositionNumberOffset + pixelOffset);
                }

                drawingContext.PushTransform(translateTransform);

                var myGeometry = GetTextGeometry(str, ft);
                drawingContext.DrawGeometry(Brushes.DimGray, null, myGeometry);

                drawingContext.Pop();
            }
        }

        protected void DrawLineInDirection(DrawingContext drawingContext, Point start, Point end, Pen pen)
        {
            DrawLineInDirection(drawingContext, start.X, start.Y, end.X, end.Y, pen);
        }

        /// <summary>
        /// Takes coordinates in horizontal terms (along, across) and swaps them for a vertical
        /// ruler, adding the half-pixel offset in both cases.
        /// </summary>
        protected void DrawLineInDirection(DrawingContext drawingContext, double startX, double startY, double endX, double endY, Pen pen)
        {
            if (IsHorizontal)
            {
                drawingContext.DrawLine(pen, new Point(startX + pixelOffset, startY + pixelOffset), new Point(endX + pixelOffset, endY + pixelOffset));
            }
            else
            {
                drawingContext.DrawLine(pen, new Point(startY + pixelOffset, startX + pixelOffset), new Point(endY + pixelOffset, endX + pixelOffset));
            }
        }

        /// <summary>
        /// Starts a figure at the first point and adds the rest as straight segments. draw_polygon
        /// closes the figure.
        /// </summary>
        static private void DrawAddPolygonOrPolyline(StreamGeometryContext context, Point[] points, bool draw_polygon)
        {
            context.BeginFigure(points[0], true, draw_polygon);
            context.PolyLineTo(points.Skip(1).ToArray(), true, false);
        }

        /// <summary>
        /// Builds a double-headed arrow: a closed triangle at each end, 4 px long and 6 px wide,
        /// and a line between them inset 2 px from each tip. A vertical ruler gets the same shape
        /// with the axes swapped.
        /// </summary>
        private StreamGeometry DrawArrowInDirection(DrawingContext drawingContext, double startX, double startY, double endX, double endY)
        {
            double arrowOffset = 0;
            double rozOffset = 0;
            int arrowLength = 4;
            int arrowWidth = 3;
            StreamGeometry streamGeometry = new StreamGeometry();
            streamGeometry.FillRule = FillRule.Nonzero;
            using (var context = streamGeometry.Open())
            {
                if (IsHorizontal)//Horizontal
                {
                    DrawAddPolygonOrPolyline(context, new Point[] { new Point(startX + arrowOffset + pixelOffset, startY + rozOffset + pixelOffset), 
                                                                            new Point(startX + arrowLength + arrowOffset + pixelOffset, startY + rozOffset + pixelOffset - arrowWidth), 
                                                                            new Point(startX + arrowLength + arrowOffset + pixelOffset, startY + rozOffset + pixelOffset + arrowWidth)},
                                                                            true);
                    DrawAddPolygonOrPolyline(context, new Point[] { new Point(endX - arrowOffset + pixelOffset, endY + rozOffset + pixelOffset), 
                                                                            new Point(endX - arrowLength - arrowOffset + pixelOffset, endY + rozOffset + pixelOffset + arrowWidth), 
                                                                            new Point(endX - arrowLength - arrowOffset + pixelOffset, endY + rozOffset + pixelOffset - arrowWidth)},
                                                                            true);
                    context.BeginFigure(new Point(startX + 2 + rozOffset + pixelOffset, startY + rozOffset + pixelOffset), true, false);
                    context.LineTo(new Point(endX - 2 + rozOffset + pixelOffset, endY + rozOffset + pixelOffset), true, false);
                }
                else
                {
                    DrawAddPolygonOrPolyline(context, new Point[] { new Point(startY + rozOffset + pixelOffset, startX + arrowOffset + pixelOffset), 
                                                                            new Point(startY + arrowWidth + rozOffset + pixelOffset, startX + arrowOffset + pixelOffset + arrowLength), 
                                                                            new Point(startY - arrowWidth + rozOffset + pixelOffset, startX + arrowOffset + pixelOffset + arrowLength)},
                                                                            true);
                    DrawAddPolygonOrPolyline(context, new Point[] { new Point(endY + rozOffset + pixelOffset, endX - arrowOffset + pixelOffset), 
                                                                            new Point(endY - arrowWidth + rozOffset + pixelOffset, endX - arrowOffset + pixelOffset - arrowLength), 
                                                                            new Point(endY + arrowWidth + rozOffset + pixelOffset, endX - arrowOffset + pixelOffset - arrowLength)},
                                                                            true);
                    context.BeginFigure(new Point(startY + rozOffset + pixelOffset, startX + arrowOffset + pixelOffset), true, false);
                    context.LineTo(new Point(endY + rozOffset + pixelOffset, endX - arrowOffset + pixelOffset), true, false);
                }
            }
            return streamGeometry; 
        }
        /// <summary>
        /// A change of measurement unit only needs a redraw, because every display value is
        /// recomputed in OnRender.
        /// </summary>
        void MeasureUnitsManager_MeasureUnitChanged(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Maps a point into the mirrored coordinates used under PushRightToLeft; in left-to-right
        /// the point is returned unchanged.
        /// </summary>
        protected Point MirrorPointIfRightToLeft(Point p)
        {
            if (FlipRightToLeft == false)
                return p;

            return MirrorPoint(p, PageStart, Length);
        }

        /// <summary>
        /// Reflects X about start + width / 2. Example: start 20, width 800, x 30 gives 800 - 30 +
        /// 40 = 810. Applying it twice returns the original point.
        /// </summary>
        protected Point MirrorPoint(Point p, double start, double width)
        {
            return new Point(width - p.X + 2 * start, p.Y);
        }

        /// <summary>
        /// Only the top-left corner is mirrored, so the mirrored rectangle ends up one width to the
        /// right of its mirror image. Callers that need an exact mirror shift it back by its width.
        /// </summary>
        protected Rect MirrorRectIfRightToLeft(Rect r)
        {
            if (FlipRightToLeft == false)
                return r;

            return new Rect(MirrorPointIfRightToLeft(r.Location), r.Size);
        }

        /// <summary>
        /// Converts screen-direction movement into logical movement by negating it in
        /// right-to-left, so updateActions can treat positive delta as "toward the end" in both
        /// directions.
        /// </summary>
        protected double FlipDeltaIfRightToLeft(double val)
        {
            if (FlipRightToLeft == false)
                return val;

            return -val;
        }

        /// <summary>
        /// Horizontal locations are stored already mirrored, so mirroring them again yields the
        /// position in unmirrored drawing coordinates that the range and arrow calculations use.
        /// Vertical rulers use Y unchanged.
        /// </summary>
        protected double GetThumbLocation(ThumbItemData x)
        {
            return IsHorizontal ? MirrorPointIfRightToLeft(x.location).X : x.location.Y;
        }

        /// <summary>
        /// Scales a value in ScaleLength units to pixels: 1440 with Length 800 and ScaleLength
        /// 12000 gives 96 px.
        /// </summary>
        protected double TwipsToPixels(double twips)
        {
            return twips * Length / ScaleLength;
        }

        /// <summary>
        /// Both horizontal directions count as horizontal; every other ScaleDirection value is
        /// treated as vertical.
        /// </summary>
        public bool IsHorizontal
        {
            get
            {
                return ApplyScaleDirection == ScaleDirection.RightToLeft
                    || ApplyScaleDirection == ScaleDirection.LeftToRight;
            }
        }

        //override this property to set different scale directions in derived classes
        public virtual bool FlipRightToLeft
        {
            get { return ApplyScaleDirection == ScaleDirection.RightToLeft; }
        }

        public bool IsVertical
        {
            get { return !IsHorizontal; }
        }

        /// <summary>
        /// True only for a non-null, non-empty cell list, so table drawing and the table numbering
        /// zero never read an empty list.
        /// </summary>
        protected bool HasTable { get { return CellBoxesList != null && CellBoxesList.Count > 0; } }
    }
}
