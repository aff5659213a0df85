/*
 * Draws a page ruler with WPF's DrawingContext and turns mouse drags on its thumbs into changes of
 * page margins, table borders and any thumbs that subclasses add. OnRender converts the model
 * values (ScaleLength, margins, gutters, zero position) into user units and pixels. It then paints
 * the page band, the margin band, the tick marks and the numbers, and stores each thumb's hit
 * geometry and location in ThumbItems. The mouse handlers hit-test those stored geometries, track
 * one thumb, turn pixel deltas into model deltas in MoveThumb and pass them to that thumb's
 * updateAction; the margin actions write StartMargin or EndMargin and execute
 * SectionPropertiesApplyCommand only after the button is released. Right-to-left rulers are drawn
 * through a mirror transform around the page centre, so hit geometries and deltas are mirrored or
 * negated by hand, and while dragging with Alt or the right button, distance arrows replace the
 * tick marks.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Utils;

using Prism.Commands;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Wpf.Controls.Rulers
{
    /// <summary>
    /// Thumb hit areas exist only after a render, because OnRender is what fills itemGeometry and
    /// location; before that, every geometry is null and getSelectedThumb finds nothing. Subclasses
    /// add thumbs by overriding InitThumbItems and the other virtual hooks.
    /// </summary>
    public class PixelRuler : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// The change callback stores a frozen-ready clone in _frozenPalette, and the Palette
        /// getter returns that clone rather than the stored value, so drawing code never reads the
        /// bound instance directly.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette", typeof(RulerPalette), typeof(PixelRuler), new FrameworkPropertyMetadata(
                default(RulerPalette),
                OnPaletteChanged));

        /// <summary>
        /// Pixel length that spans ScaleLength + BalloonPaneWidth model units; MoveThumb and
        /// GetPageLength divide by it, and OnRender draws nothing when it is zero or negative.
        /// </summary>
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register("Length", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                300.0,
                InvalidateOnChanged));

        public static readonly DependencyProperty PageStartProperty =
            DependencyProperty.Register("PageStart", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        /// <summary>
        /// Page length in model units. MoveThumb adds the converted delta as Twips and
        /// TwipsToPixels treats model values as twips, so margins, gutters and cell positions are
        /// read in the same units.
        /// </summary>
        public static readonly DependencyProperty ScaleLengthProperty =
            DependencyProperty.Register("ScaleLength", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        public static readonly DependencyProperty ScrollOffsetProperty =
            DependencyProperty.Register("ScrollOffset", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        /// <summary>
        /// Converts model values to the user's display unit and also picks the step sizes in
        /// GetPropertyValuesInLocalUnits. GetWhiteSpaceLength, the table drawing and
        /// RenderScaleMarks with a table call it without a null check.
        /// </summary>
        private static readonly DependencyProperty ValueConverterProperty =
            DependencyProperty.Register("ValueConverter", typeof(MiraLor.UnitConverter), typeof(PixelRuler),
            new PropertyMetadata(null));

        /// <summary>
        /// SmallStep, Step and NumbersStep are registered without a change callback and are
        /// rewritten by GetPropertyValuesInLocalUnits during every render, so values set from
        /// outside are overwritten before they are used.
        /// </summary>
        public static readonly DependencyProperty SmallStepProperty =
            DependencyProperty.Register("SmallStep", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                1.0));

        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                10.0));

        public static readonly DependencyProperty NumbersStepProperty =
            DependencyProperty.Register("NumbersStep", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                10.0));

        /// <summary>
        /// Model position of the scale's zero. In right-to-left mode StartMargin replaces it, a
        /// text box rectangle replaces it with the box's left edge, and a table replaces it with
        /// the first cell's inside edge.
        /// </summary>
        public static readonly DependencyProperty ScaleZeroPositionProperty =
            DependencyProperty.Register("ScaleZeroPosition", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        /// <summary>
        /// The StartMargin and EndMargin properties store the physical sides, while the CLR
        /// wrappers swap them when FlipRightToLeft is true.
        /// </summary>
        public static readonly DependencyProperty StartMarginProperty =
            DependencyProperty.Register("StartMargin", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        public static readonly DependencyProperty LeftGutterProperty =
            DependencyProperty.Register("LeftGutter", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        public static readonly DependencyProperty RightGutterProperty =
            DependencyProperty.Register("RightGutter", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        public static readonly DependencyProperty TopGutterProperty =
            DependencyProperty.Register("TopGutter", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        public static readonly DependencyProperty EndMarginProperty =
            DependencyProperty.Register("EndMargin", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        public static readonly DependencyProperty BalloonPaneWidthProperty =
            DependencyProperty.Register("BalloonPaneWidth", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(
                0.0,
                InvalidateOnChanged));

        /// <summary>
        /// Drives the dashed guide line shown across the document while a thumb is dragged; when
        /// null, DragDashedRulerLine does nothing.
        /// </summary>
        public static readonly DependencyProperty RulerSizerViewModelProperty =
            DependencyProperty.Register("RulerSizerViewModel", typeof(RulerResizeViewModel), typeof(PixelRuler), new FrameworkPropertyMetadata(
                null));

        public static readonly DependencyProperty MarksProperty =
            DependencyProperty.Register("Marks", typeof(MarksLocation), typeof(PixelRuler), new FrameworkPropertyMetadata(
                MarksLocation.Up,
                InvalidateOnChanged));

        /// <summary>
        /// Decides both orientation and mirroring. LeftToRight and RightToLeft make the ruler
        /// horizontal, any other value makes it vertical, and only RightToLeft sets FlipRightToLeft
        /// in this class.
        /// </summary>
        public static readonly DependencyProperty ApplyScaleDirectionProperty =
            DependencyProperty.Register("ApplyScaleDirection", typeof(ScaleDirection), typeof(PixelRuler), new FrameworkPropertyMetadata(
                ScaleDirection.LeftToRight,
                InvalidateOnChanged));

        public static readonly DependencyProperty ApplyTextDirectionProperty =
            DependencyProperty.Register("ApplyTextDirection", typeof(TextDirection), typeof(VerticalPixelRuler), new FrameworkPropertyMetadata(
                TextDirection.Up,
                InvalidateOnChanged));

        /// <summary>
        /// Executed with a null parameter by NotifyUpdatePageProperties, which runs after a margin
        /// update once the mouse button is no longer down.
        /// </summary>
        public static readonly DependencyProperty SectionPropertiesApplyCommandProperty =
            DependencyProperty.Register("SectionPropertiesApplyCommand", typeof(ICommand), typeof(PixelRuler), new FrameworkPropertyMetadata(
                null));

        /// <summary>
        /// Executed once, on release, by MoveTableBorder with the border index, the total drag in
        /// model units and whether the border is vertical.
        /// </summary>
        public static readonly DependencyProperty MoveTableBorderCommandProperty =
            DependencyProperty.Register("MoveTableBorderCommand", typeof(ICommand), typeof(PixelRuler), new FrameworkPropertyMetadata(
                null));

        /// <summary>
        /// Cell borders in model units. Their positions and inner margins place the table thumbs,
        /// the inside-margin bands and the scale zero.
        /// </summary>
        public static readonly DependencyProperty CellBoxesListProperty =
            DependencyProperty.Register("CellBoxesList", typeof(List<RulerBorderInfo>), typeof(PixelRuler), new FrameworkPropertyMetadata(
                null,
                CellBoxesListChanged));

        public static readonly DependencyProperty UseTextBoxProperty =
            DependencyProperty.Register("UseTextBox", typeof(bool), typeof(PixelRuler), new FrameworkPropertyMetadata(
                false,
                InvalidateOnChanged));

        /// <summary>
        /// Expected to hold a boxed Rect in pixels; TextBoxRectangle casts it, so a non-null value
        /// of any other type makes that cast throw.
        /// </summary>
        public static readonly DependencyProperty TextBoxRectProperty =
            DependencyProperty.Register("TextBoxRect", typeof(object), typeof(PixelRuler), new FrameworkPropertyMetadata(
                null,
                InvalidateOnChanged));

        /// <summary>
        /// When true, dragging a deletable thumb horizontally outside the page margins deletes it
        /// on release (see MustDeleteTab).
        /// </summary>
        public static readonly DependencyProperty DeleteTabsOnLeftRightProperty =
            DependencyProperty.Register("DeleteTabsOnLeftRight", typeof(bool), typeof(PixelRuler));

        public static readonly DependencyProperty FlipTabStopsInRTLProperty =
            DependencyProperty.Register("FlipTabStopsInRTL", typeof(bool), typeof(PixelRuler),
                new PropertyMetadata(true));

        /// <summary>
        /// Controls whether the zero mark and its number are drawn; DrawScaleMarks returns this
        /// value for the zero tick instead of drawing a line.
        /// </summary>
        public static readonly DependencyProperty DrawZeroProperty =
            DependencyProperty.Register("DrawZero", typeof(bool), typeof(PixelRuler));

        #endregion

        #region Event handlers

        public event GeneralThumbCreatedDelegate GeneralThumbCreated;

        /// <summary>
        /// Each Raise helper invokes its event only when there are subscribers, so raising with no
        /// handlers attached is a no-op.
        /// </summary>
        protected void RaiseGeneralThumbCreated(ThumbItemData thumbItem)
        {
            GeneralThumbCreated?.Invoke(thumbItem);
        }

        public event GeneralThumbMovedDelegate GeneralThumbMoved;

        protected void RaiseGeneralThumbMoved(ThumbItemData thumbItem)
        {
            GeneralThumbMoved?.Invoke(thumbItem);
        }

        public event GeneralThumbDoubleClickedDelegate GeneralThumbDoubleClicked;

        protected void RaiseGeneralThumbDoubleClicked(ThumbItemData thumbItem)
        {
            GeneralThumbDoubleClicked?.Invoke(thumbItem);
        }

        public event TableBorderCreatedDelegate TableBorderCreated;

        protected void RaiseTableBorderCreated(RulerBorderInfo cell, ThumbItemData thumbItem)
        {
            TableBorderCreated?.Invoke(cell, thumbItem);
        }

        public event TableBorderMovedDelegate TableBorderMoved;

        protected void RaiseTableBorderMoved(RulerBorderInfo cell, ThumbItemData thumbItem)
        {
            TableBorderMoved?.Invoke(cell, thumbItem);
        }

        public event MarginThumbMovedDelegate MarginThumbMoved;

        protected void RaiseMarginThumbMoved(ThumbItemData thumbItem)
        {
            MarginThumbMoved?.Invoke(thumbItem);
        }

        #endregion

        #region Properties

        #region Dependecy properties

        /// <summary>
        /// Recomputed at the start of every OnRender: it is true only while a drag is in progress
        /// and Alt or the right mouse button is held. The key handlers and mouse-up also reset it
        /// between renders.
        /// </summary>
        public bool AltMode { get; set; } = false;

        /// <summary>
        /// Returns null until a palette has been assigned or ThemeChangedCommand has run, and the
        /// drawing code dereferences it without a check.
        /// </summary>
        public RulerPalette Palette
        {
            get { return _frozenPalette; }
            set { SetValue(PaletteProperty, value); }
        }

        /// <summary>
        /// CloneCurrentValue is the Freezable copy of current values, so later changes to the bound
        /// palette or its brushes do not reach the copy until the property or theme changes again.
        /// </summary>
        static void OnPaletteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            ((PixelRuler)d)._frozenPalette = (e.NewValue as RulerPalette)?.CloneCurrentValue() as RulerPalette;
        }

        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        public double PageStart
        {
            get { return (double)GetValue(PageStartProperty); }
            set { SetValue(PageStartProperty, value); }
        }

        public double ScaleLength
        {
            get { return (double)GetValue(ScaleLengthProperty); }
            set { SetValue(ScaleLengthProperty, value); }
        }

        public double ScrollOffset
        {
            get { return (double)GetValue(ScrollOffsetProperty); }
            set { SetValue(ScrollOffsetProperty, value); }
        }

        public MiraLor.UnitConverter ValueConverter
        {
            get { return (MiraLor.UnitConverter)GetValue(ValueConverterProperty); }
            set { SetValue(ValueConverterProperty, value); }
        }

        public double SmallStep
        {
            get { return (double)GetValue(SmallStepProperty); }
            set { SetValue(SmallStepProperty, value); }
        }

        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        public double NumbersStep
        {
            get { return (double)GetValue(NumbersStepProperty); }
            set { SetValue(NumbersStepProperty, value); }
        }

        public double ScaleZeroPosition
        {
            get { return (double)GetValue(ScaleZeroPositionProperty); }
            set { SetValue(ScaleZeroPositionProperty, value); }
        }

        /// <summary>
        /// In right-to-left mode the logical start is the physical end. For example, with
        /// StartMarginProperty 1440 and EndMarginProperty 720, StartMargin reads 720 and setting it
        /// writes EndMarginProperty.
        /// </summary>
        public double StartMargin
        {
            get { return FlipRightToLeft ? (double)GetValue(EndMarginProperty) : (double)GetValue(StartMarginProperty); }
            set
            {
                if (FlipRightToLeft)
                    SetValue(EndMarginProperty, value);
                else
                    SetValue(StartMarginProperty, value);
            }
        }

        public double LeftGutter
        {
            get { return (double)GetValue(LeftGutterProperty); }
            set { SetValue(LeftGutterProperty, value); }
        }

        public double RightGutter
        {
            get { return (double)GetValue(RightGutterProperty); }
            set { SetValue(RightGutterProperty, value); }
        }

        public double TopGutter
        {
            get { return (double)GetValue(TopGutterProperty); }
            set { SetValue(TopGutterProperty, value); }
        }

        /// <summary>
        /// StartGutter and EndGutter apply the same right-to-left swap to the gutters, which are
        /// only added to the margins when values are converted to user units.
        /// </summary>
        private double StartGutter
        {
            get { return !FlipRightToLeft ? LeftGutter : RightGutter; }
        }

        private double EndGutter
        {
            get { return !FlipRightToLeft ? RightGutter : LeftGutter; }
        }

        /// <summary>
        /// Mirror of StartMargin: in right-to-left mode it reads and writes StartMarginProperty.
        /// </summary>
        public double EndMargin
        {
            get { return FlipRightToLeft ? (double)GetValue(StartMarginProperty) : (double)GetValue(EndMarginProperty); }
            set
            {
                if (!FlipRightToLeft)
                    SetValue(EndMarginProperty, value);
                else
                    SetValue(StartMarginProperty, value);
            }
        }

        public double BalloonPaneWidth
        {
            get { return (double)GetValue(BalloonPaneWidthProperty); }
            set { SetValue(BalloonPaneWidthProperty, value); }
        }

        public RulerResizeViewModel RulerSizerViewModel
        {
            get { return (RulerResizeViewModel)GetValue(RulerSizerViewModelProperty); }
            set { SetValue(RulerSizerViewModelProperty, value); }
        }

        public MarksLocation Marks
        {
            get { return (MarksLocation)GetValue(MarksProperty); }
            set { SetValue(MarksProperty, value); }
        }

        public ScaleDirection ApplyScaleDirection
        {
            get { return (ScaleDirection)GetValue(ApplyScaleDirectionProperty); }
            set { SetValue(ApplyScaleDirectionProperty, value); }
        }

        public TextDirection ApplyTextDirection
        {
            get { return (TextDirection)GetValue(ApplyTextDirectionProperty); }
            set { SetValue(ApplyTextDirectionProperty, value); }
        }

        public ICommand SectionPropertiesApplyCommand
        {
            get { return (ICommand)GetValue(SectionPropertiesApplyCommandProperty); }
            set { SetValue(SectionPropertiesApplyCommandProperty, value); }
        }

        public ICommand MoveTableBorderCommand
        {
            get { return (ICommand)GetValue(MoveTableBorderCommandProperty); }
            set { SetValue(MoveTableBorderCommandProperty, value); }
        }

        public List<RulerBorderInfo> CellBoxesList
        {
            get { return (List<RulerBorderInfo>)GetValue(CellBoxesListProperty); }
            set { SetValue(CellBoxesListProperty, value); }
        }

        public bool UseTextBox
        {
            get { return (bool)GetValue(UseTextBoxProperty); }
            set { SetValue(UseTextBoxProperty, value); }
        }
        public object TextBoxRect
        {
            get { return GetValue(TextBoxRectProperty); }
            set { SetValue(TextBoxRectProperty, value); }
        }

        /// <summary>
        /// Null unless UseTextBox is true and a rectangle is set. On a vertical ruler, X and Y and
        /// width and height are swapped so that downstream code can always treat the ruler's axis
        /// as X.
        /// </summary>
        public Rect? TextBoxRectangle
        {
            get
            {
                if (!UseTextBox)
                    return null;

                if (TextBoxRect != null)
                {
                    if (IsVertical)
                    {
                        var original = (Rect)TextBoxRect;
                        return new Rect(original.Top, original.Left, original.Height, original.Width);
                    }

                    return (Rect)TextBoxRect;
                }

                return null;
            }
        }

        public bool DeleteTabsOnLeftRight
        {
            get { return (bool)GetValue(DeleteTabsOnLeftRightProperty); }
            set { SetValue(DeleteTabsOnLeftRightProperty, value); }
        }

        public bool FlipTabStopsInRTL
        {
            get { return (bool)GetValue(FlipTabStopsInRTLProperty); }
            set { SetValue(FlipTabStopsInRTLProperty, value); }
        }

        public bool DrawZero
        {
            get { return (bool)GetValue(DrawZeroProperty); }
            set { SetValue(DrawZeroProperty, value); }
        }

        #endregion

        #region Other

        /// <summary>
        /// Any ScaleDirection other than LeftToRight or RightToLeft counts as vertical.
        /// </summary>
        public bool IsHorizontal
        {
            get { return ApplyScaleDirection == ScaleDirection.RightToLeft || ApplyScaleDirection == ScaleDirection.LeftToRight; }
        }

        public virtual bool FlipRightToLeft
        {
            get
            {
                return ApplyScaleDirection == ScaleDirection.RightToLeft;
            }
        }
        public bool IsVertical
        {
            get { return !IsHorizontal; }
        }

        /// <summary>
        /// Used to control whether some controls in ruler are disabled (i.e. thumbs)
        /// if some mode is on (e.g. review mode)
        /// An alternative approach is to set the IsEnabled for ruler as false, but that defines a different style
        /// </summary>
        public bool ActiveStartEndMarginThumbs { get; set; } = true;

        /// <summary>
        /// Only General thumbs are gated by this; CanInteractWithControl lets table borders through
        /// unconditionally, so getSelectedThumb still finds them when this is false.
        /// </summary>
        public virtual bool CanInteractWithDragControls { get; } = true;

        protected virtual bool CanInteractWithControl(RulerThumbTypes controlType)
        {
            switch (controlType)
            {
                case RulerThumbTypes.General:
                    return CanInteractWithDragControls;

                default:
                    return true;
            }
        }

        /// <summary>
        /// False for both a null list and an empty list; OnRender and RenderScaleMarks only touch
        /// CellBoxesList after this check.
        /// </summary>
        protected bool HasTable
        {
            get { return CellBoxesList != null && CellBoxesList.Count > 0; }
        }

        #endregion //Other

        #endregion

        /// <summary>
        /// Static and shared by every ruler, and reset to 0.5 at each render. Adding half a pixel
        /// to integer coordinates centres one-pixel lines on device pixels.
        /// </summary>
        protected static double pixelOffset = 0.5;
        public static int ThumbItemsCount = Enum.GetNames(typeof(ThumbItem)).Length;

        /// <summary>
        /// One ToolTip is shared by all rulers, so hovering a thumb on one ruler replaces the tip
        /// shown for another.
        /// </summary>
        static ToolTip tip = new ToolTip();

        /// <summary>
        /// Set by OnRender to the band height (markLength - 14) and used by DrawScaleMarks and
        /// DrawNumberMarks to size ticks and place numbers.
        /// </summary>
        protected double SegmentLength;
        private RulerPalette _frozenPalette;
        /// <summary>
        /// Drag state. mouseDown and trackingObject are set on press, mousePrevPos moves to the
        /// last accepted position, and all of them are cleared on release or when capture is lost.
        /// </summary>
        protected bool mouseDown;
        protected Point? mousePrevPos;
        protected Point? mouseDownPos;
        /// <summary>
        /// Total movement along the axis since the press, negated in right-to-left mode;
        /// MoveTableBorder reads it instead of the step delta it is given.
        /// </summary>
        protected double mouseDownDelta;
        protected ThumbObject trackingObject;
        protected bool preDeleteState;
        /// <summary>
        /// Vector from the tracked thumb's stored location to the press point, set in
        /// PixelRuler_MouseDown.
        /// </summary>
        protected Vector? trackingObjectOriginMouseDelta;
        /// <summary>
        /// Keyed by thumb kind. In the General list, the position of each entry equals its
        /// (int)ThumbItem value, and in the TableBorders list it equals the cell's index in
        /// CellBoxesList.
        /// </summary>
        protected Dictionary<RulerThumbTypes, List<ThumbItemData>> _thumbItems;
        protected double dashLineDelta;

        /// <summary>
        /// Text geometry cache keyed by the displayed string; GetTextGeometry empties it whenever
        /// the formatted text height changes.
        /// </summary>
        Dictionary<string, Geometry> _textGeometryList = new Dictionary<string, Geometry>();
        public PixelRuler()
        {
            Loaded += PixelRuler_Loaded;
            Unloaded += PixelRuler_Unloaded;
            // Rebuilds the palette clone from the stored property value and repaints, so a theme
            // switch that changes the brushes takes effect without reassigning Palette.
            ThemeChangedCommand = new MiraLor.DelegateCommand(
                param =>
                {
                    // need a complete clone, so that Brush.FreezeOnFreeze works properly
                    _frozenPalette = (GetValue(PaletteProperty) as RulerPalette)?.CloneCurrentValue() as RulerPalette;
                    InvalidateVisual();
                });
        }

        public ICommand ThemeChangedCommand { get; init; }

        /// <summary>
        /// Other buttons only trigger a repaint, because OnRender reads the right button state to
        /// decide AltMode during a left-button drag.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                InvalidateVisual();
                return;
            }

            PixelRuler_MouseDown(e.Source, e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                InvalidateVisual();
                return;
            }

            PixelRuler_MouseUp(e.Source, e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            PixelRuler_MouseMove(e.Source, e);
        }

        private Window _keyWindow;

        /// <summary>
        /// RemoveHandler matches delegates by target and method, so a new KeyEventHandler for the
        /// same method removes the one added in PixelRuler_Loaded.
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

        private void PixelRuler_Unloaded(object sender, RoutedEventArgs e)
        {
            MiraLor.MeasureUnitsManager.MeasureUnitChanged -= MeasureUnitsManager_MeasureUnitChanged;
            DetachKeyHandlers();
        }

        /// <summary>
        /// Loaded can fire more than once, so the double-click and unit-change handlers are removed
        /// before being added to keep a single subscription each.
        /// </summary>
        private void PixelRuler_Loaded(object sender, RoutedEventArgs e)
        {
            this.MouseDoubleClick -= PixelRuler_MouseDoubleClick;
            this.MouseDoubleClick += PixelRuler_MouseDoubleClick;
            MiraLor.MeasureUnitsManager.MeasureUnitChanged -= MeasureUnitsManager_MeasureUnitChanged;
            MiraLor.MeasureUnitsManager.MeasureUnitChanged += MeasureUnitsManager_MeasureUnitChanged;
            MouseLeave += PixelRuler_MouseLeave;
            // Key handlers are added on the containing Window with handledEventsToo so Alt is seen
            // even when another element handles the key. They are removed on Unloaded.
            DetachKeyHandlers();
            // The window is kept so that DetachKeyHandlers removes the handlers from the same
            // window they were added to, even if the ruler has been moved since.
            _keyWindow = Window.GetWindow(this);
            if (_keyWindow != null)
            {
                _keyWindow.AddHandler(Keyboard.KeyUpEvent, new KeyEventHandler(PixelRuler_PreviewKeyUp), true);
                _keyWindow.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(PixelRuler_PreviewKeyDown), true);
            }
        }

        #region Add or remove elements

        /// <summary>
        /// Valid only while trackingObject is set; with no tracked thumb, dereferencing
        /// trackingObject throws.
        /// </summary>
        protected ThumbItemData TrackingThumb => ThumbItems[trackingObject.type][trackingObject.index];

        /// <summary>
        /// Built lazily on first access through InitThumbItems, so subclasses that override it get
        /// their thumbs created the first time any code reads ThumbItems.
        /// </summary>
        public Dictionary<RulerThumbTypes, List<ThumbItemData>> ThumbItems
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

        /// <summary>
        /// Meant to be used by subclasses, signals a changed value in the ruler, that requires to be pushed into the model
        /// </summary>
        public void NotifyUpdatePropertiesOnMouseUp()
        {
            // During a drag this does nothing; PixelRuler_MouseUp clears mouseDown before the
            // final MoveThumb, so the update action called then is what pushes the change to the
            // model, once per drag.
            if (!mouseDown)
            {
                NotifyUpdateProperties();
            }
        }
        /// <summary>
        /// Meant to be used by subclasses, signals a changed value in the ruler, that requires to be pushed into the model
        /// </summary>
        public virtual void NotifyUpdateProperties()
        {
            NotifyUpdatePageProperties();
        }

        private void NotifyUpdatePageProperties()
        {
            SectionPropertiesApplyCommand?.Execute(null);

            InvalidateVisual();
        }

        /// <summary>
        /// Free length between the margins in model units, less a minimum page margin of 15 mm
        /// (horizontal) or 5 mm (vertical) converted into ValueConverter.ValueType. For example,
        /// ScaleLength 12240, margins 1440 each and no gutters give 9360 minus that minimum. With a
        /// text box, the box width in pixels times ScaleLength / Length is used instead, clamped at
        /// 0.
        /// </summary>
        protected double GetWhiteSpaceLength()
        {
            var pageMargin = 0.0;
            var width = TopGutter;
            if (IsHorizontal)
            {
                pageMargin = MiraLor.MeasureUnitsManager.Convert(MiraLor.UnitType.Millimeter, ValueConverter.ValueType, 15f);
                width = LeftGutter + RightGutter;
            }
            else
            {
                pageMargin = MiraLor.MeasureUnitsManager.Convert(MiraLor.UnitType.Millimeter, ValueConverter.ValueType, 5f);
            }

            if (UseTextBox)
            {
                if (TextBoxRectangle.HasValue)
                {
                    var textBoxArea = TextBoxRectangle.Value.Width * ScaleLength / Length;
                    if (textBoxArea - pageMargin < 0d)
                        return 0;

                    return textBoxArea - pageMargin;
                }
            }

            return ScaleLength - StartMargin - width - EndMargin - pageMargin;
        }
        /// <summary>
        /// Method to be extended by inherited classes in order to verify the current margins would still keep a minimum white space length
        /// </summary>
        /// <param name="movingObject">Object being moved</param>
        /// <param name="delta">The delta we are updating the object with</param>
        /// <returns>false - if the whitespace is too small, meaning that we can't update the object the way the user wants; true - we can continue the update</returns>
        protected virtual bool VerifyMinWhiteSpace(ThumbItem movingObject, double delta)
        {
            return GetWhiteSpaceLength() - delta > 0;
        }

        /// <summary>
        /// Adds one General entry per ThumbItem value with index set to that value. Lookups such as
        /// [(int)ThumbItem.StartMargin] therefore rely on the enum values running 0, 1, 2 in order.
        /// Only the two page margin thumbs get an update action here; the others keep a null
        /// updateAction, which MoveThumb and GetArrowStops skip.
        /// </summary>
        protected virtual void InitThumbItems()
        {
            _thumbItems = new Dictionary<RulerThumbTypes, List<ThumbItemData>>()
            {
                { RulerThumbTypes.General, new List<ThumbItemData>() },
                { RulerThumbTypes.TableBorders, new List<ThumbItemData>() },
            };
            foreach (ThumbItem item in Enum.GetValues(typeof(ThumbItem)))
            {
                _thumbItems[RulerThumbTypes.General].Add(new ThumbItemData() { index = (int)item, itemGeometry = null });
            }

            SetupGeneralThumbTooltip(ThumbItem.StartMargin);
            _thumbItems[RulerThumbTypes.General][(int)ThumbItem.StartMargin].updateAction = StartMarginUpdateAction;
            RaiseGeneralThumbCreated(_thumbItems[RulerThumbTypes.General][(int)ThumbItem.StartMargin]);

            SetupGeneralThumbTooltip(ThumbItem.EndMargin);
            _thumbItems[RulerThumbTypes.General][(int)ThumbItem.EndMargin].updateAction = EndMarginUpdateAction;
            RaiseGeneralThumbCreated(_thumbItems[RulerThumbTypes.General][(int)ThumbItem.EndMargin]);
        }

        /// <summary>
        /// Right-to-left rulers are drawn mirrored, so the left and right labels are swapped to
        /// match the side the user sees.
        /// </summary>
        protected void SetupGeneralThumbTooltip(ThumbItem type)
        {
            switch (type)
            {
                case ThumbItem.FirstLineIndentThumb:
                    _thumbItems[RulerThumbTypes.General][(int)ThumbItem.FirstLineIndentThumb].Tooltip = SharedStrings.Ruler_FirstLineIndent;
                    break;
                case ThumbItem.LeftIndentThumb:
                    _thumbItems[RulerThumbTypes.General][(int)ThumbItem.LeftIndentThumb].Tooltip =
                        FlipRightToLeft ? SharedStrings.Ruler_RightIndent : SharedStrings.Ruler_LeftIndent;
                    break;
                case ThumbItem.RightIndentThumb:
                    _thumbItems[RulerThumbTypes.General][(int)ThumbItem.RightIndentThumb].Tooltip =
                        FlipRightToLeft ? SharedStrings.Ruler_LeftIndent : SharedStrings.Ruler_RightIndent;
                    break;
                case ThumbItem.HangingIndentThumb:
                    _thumbItems[RulerThumbTypes.General][(int)ThumbItem.HangingIndentThumb].Tooltip = SharedStrings.Ruler_HangingIndent;
                    break;
                case ThumbItem.StartMargin:
                    _thumbItems[RulerThumbTypes.General][(int)ThumbItem.StartMargin].Tooltip =
                    IsHorizontal ? (FlipRightToLeft ? SharedStrings.Ruler_RightMargin : SharedStrings.Ruler_LeftMargin) :
                    SharedStrings.Ruler_TopMargin;
                    break;
                case ThumbItem.EndMargin:
                    _thumbItems[RulerThumbTypes.General][(int)ThumbItem.EndMargin].Tooltip =
                    IsHorizontal ? (FlipRightToLeft ? SharedStrings.Ruler_LeftMargin : SharedStrings.Ruler_RightMargin) :
                    SharedStrings.Ruler_ButtomMargin;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called at the end of every render so that margin tooltips follow changes of direction or
        /// orientation.
        /// </summary>
        protected virtual void UpdateThumbTooltip()
        {
            SetupGeneralThumbTooltip(ThumbItem.StartMargin);
            SetupGeneralThumbTooltip(ThumbItem.EndMargin);
        }
        #endregion //Add or remove elements

        #region Event methods

        /// <summary>
        /// Object.Equals compares the boxed values, so re-setting a property to the same value does
        /// not cause a repaint.
        /// </summary>
        static protected void InvalidateOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            if (!Object.Equals(args.NewValue, args.OldValue))
            {
                PixelRuler ctrl = d as PixelRuler;
                if (ctrl != null)
                {
                    ctrl.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Repaints only when the visible content could differ. Going from null to an empty list
        /// does nothing, a change in count repaints, and with equal counts the first element whose
        /// Equals returns false repaints; for example, old [a,b,c] and new [a,b,d] repaint at index
        /// 2.
        /// </summary>
        private static void CellBoxesListChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            PixelRuler ctrl = d as PixelRuler;
            if (ctrl != null)
            {
                bool invalidate = false;
                IList<RulerBorderInfo> oldValue = args.OldValue as IList<RulerBorderInfo>;
                IList<RulerBorderInfo> newValue = args.NewValue as IList<RulerBorderInfo>;
                if (oldValue == null)
                {
                    invalidate = (newValue != null && newValue.Count > 0);
                }
                else if (newValue == null)
                {
                    invalidate = (oldValue != null && oldValue.Count > 0);
                }
                else if (oldValue.Count == newValue.Count)
                {
                    for (int i = 0; i < oldValue.Count; i++)
                    {
                        if (!oldValue[i].Equals(newValue[i]))
                        {
                            invalidate = true;
                            break;
                        }
                    }
                }
                else
                {
                    invalidate = true;
                }

                if (invalidate)
                {
                    ctrl.InvalidateVisual();
                }
            }
        }


        /// <summary>
        /// Same comparison as CellBoxesListChanged, but generic, so other list properties can reuse
        /// it as a change callback.
        /// </summary>
        protected static void InvalidateOnChangedList<T>(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            PixelRuler ctrl = d as PixelRuler;
            if (ctrl != null)
            {
                bool invalidate = false;
                IList<T> oldValue = args.OldValue as IList<T>;
                IList<T> newValue = args.NewValue as IList<T>;
                if (oldValue == null)
                {
                    invalidate = (newValue != null && newValue.Count > 0);
                }
                else if (newValue == null)
                {
                    invalidate = (oldValue != null && oldValue.Count > 0);
                }
                else if (oldValue.Count == newValue.Count)
                {
                    for (int i = 0; i < oldValue.Count; i++)
                    {
                        if (!oldValue[i].Equals(newValue[i]))
                        {
                            invalidate = true;
                            break;
                        }
                    }
                }
                else
                {
                    invalidate = true;
                }

                if (invalidate)
                {
                    ctrl.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// The guide is made visible on the first call of a drag and placed at the tracked thumb's
        /// location; it runs perpendicular to the ruler, hence Horizontal = !IsHorizontal.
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
                RulerSizerViewModel.Horizontal = !IsHorizontal;
                RulerSizerViewModel.SelectedBorderPosition = TrackingThumb.location;
            }

            // The delta arrives already negated for right-to-left, so negating it again gives the
            // on-screen pixel change for the horizontal guide; vertical rulers are never flipped
            // here.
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
        /// Applies a pixel drag delta to the tracked thumb. The delta is scaled by ScaleLength +
        /// BalloonPaneWidth, the same span Length covers. positionInModel advances before
        /// updateAction decides and is restored when the update is rejected.
        /// </summary>
        private bool MoveThumb(ThumbObject trackingObj, double delta)
        {
            if (ValueConverter != null && TrackingThumb.updateAction != null)
            {
                // Pixels to model units. For example, with Length 600, ScaleLength 12000 and no
                // balloon pane, a 5 px drag becomes 100 units.
                var newValue = delta / Length * (ScaleLength + BalloonPaneWidth);
                var oldPosition = TrackingThumb.positionInModel;
                // Convert.ToInt32 rounds halves to even, so a value of 2.5 adds 2 units and 3.5
                // adds 4.
                TrackingThumb.positionInModel += new quarefen.MeasureTypes.Twips(Convert.ToInt32(newValue));

                // The update action receives the model-unit delta; returning false rejects the
                // step and the position is rolled back on the line after the if.
                if (TrackingThumb.updateAction(newValue))
                {
                    InvalidateVisual();
                    return true;
                }

                TrackingThumb.positionInModel = oldPosition;
            }

            return false;
        }

        /// <summary>
        /// Each General thumb whose geometry contains the point raises the event, so overlapping
        /// thumbs can each report the same double-click.
        /// </summary>
        protected virtual void MouseDblClick(object sender, MouseButtonEventArgs e)
        {
            foreach (var item in ThumbItems[RulerThumbTypes.General])
            {
                if (item != null && item.itemGeometry != null)
                {
                    var pos = e.GetPosition(sender as IInputElement);
                    pos = new Point(pos.X, pos.Y);
                    if (item.itemGeometry.FillContains(pos))
                        RaiseGeneralThumbDoubleClicked(item);
                }
            }
        }

        private void PixelRuler_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MouseDblClick(sender, e);
        }

        /// <summary>
        /// mouseDown is cleared before the final MoveThumb so that update actions run in released
        /// state, which is when margin changes are pushed to the model and table moves execute
        /// their command.
        /// </summary>
        private void PixelRuler_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseDown && mousePrevPos != null)
            {
                mouseDown = false;
                AltMode = false;

                var pos = GetPosition(e, (IInputElement)sender);

                if (MustDeleteTab(pos) && trackingObject != null && ThumbItems[trackingObject.type][trackingObject.index].CanBeDeleted)
                {
                    // delete object                    
                    ThumbItems[trackingObject.type][trackingObject.index].deleteAction?.Invoke();
                    preDeleteState = false;
                    InvalidateVisual();
                }
                else
                {
                    // Measured from mousePrevPos, the last accepted position, so only the movement
                    // not yet applied by PixelRuler_MouseMove is sent.
                    double delta = GetMouseDelta(pos, mousePrevPos.Value);

                    if (trackingObject != null)
                    {
                        //update object
                        preDeleteState = false;
                        MoveThumb(trackingObject, FlipDeltaIfRightToLeft(delta));
                    }
                }

                if (RulerSizerViewModel != null)
                {
                    RulerSizerViewModel.Visible = false;
                }

                // Releasing capture raises OnLostMouseCapture, which finds mouseDown already false
                // and leaves the state alone.
                ReleaseMouseCapture();
            }

            mouseDown = false;
            mousePrevPos = null;
            mouseDownPos = null;
            mouseDownDelta = 0;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a point below the control's Height counts even when
        /// DeleteTabsOnLeftRight is false. For example, with PageStart 20, Length 600, ScaleLength
        /// 12000 and margins of 1440, the keep zone is X from 92 to 548.
        /// </summary>
        private bool MustDeleteTab(Point pos)
        {
            return DeleteTabsOnLeftRight &&
                !System.MathExtensions.IsBetween(pos.X, PageStart + StartMargin * Length / ScaleLength, PageStart + Length - EndMargin * Length / ScaleLength) || (pos.Y > Height);
        }

        /// <summary>
        /// Two deltas are used: dashLineDelta is measured from the press point and positions the
        /// guide, while the step delta is measured from mousePrevPos and moves the thumb.
        /// mousePrevPos only advances when a step is accepted, so refused movement builds up and is
        /// retried; for example, a refused move to 103 from 100 followed by a move to 106 sends 6.
        /// </summary>
        private void PixelRuler_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown && mousePrevPos != null)
            {
                tip.IsOpen = false;

                Point pos = GetPosition(e, (IInputElement)sender);
                preDeleteState = false;

                if (MustDeleteTab(pos) && trackingObject != null && ThumbItems[trackingObject.type][trackingObject.index].CanBeDeleted)
                {
                    preDeleteState = true;
                    InvalidateVisual();
                }
                else
                {
                    dashLineDelta = GetMouseDelta(pos, mouseDownPos.Value);
                    dashLineDelta = FlipDeltaIfRightToLeft(dashLineDelta);
                    mouseDownDelta = dashLineDelta;

                    // A zero total means the pointer is back at the press coordinate along the
                    // axis, and no step is applied.
                    if (dashLineDelta != 0)
                    {
                        double delta = GetMouseDelta(pos, mousePrevPos.Value);
                        delta = FlipDeltaIfRightToLeft(delta);

                        if (trackingObject != null && MoveThumb(trackingObject, delta))
                        {
                            mousePrevPos = pos;
                            DragDashedRulerLine(dashLineDelta);
                        }
                    }
                }
            }
            else
            {
                // Hover feedback is skipped for stylus input, which only gets the drag handling.
                if (e.StylusDevice == null)
                {
                    Point mousePos = e.GetPosition((IInputElement)sender);
                    var thumbId = getSelectedThumb(mousePos);
                    SetMouseCursor(thumbId);
                }
            }
        }

        /// <summary>
        /// Margin thumbs show a sizing cursor unless a text box is in use, in which case
        /// PixelRuler_MouseDown also refuses to drag them, so the arrow cursor and the closed tip
        /// match that.
        /// </summary>
        private void SetMouseCursor(ThumbObject thumbId)
        {
            if (thumbId != null)
            {
                if (thumbId.type == RulerThumbTypes.General)
                {
                    // fixes double arrow on :MainMargin not working for pages asset
                    if (thumbId.index == (int)ThumbItem.StartMargin ||
                        thumbId.index == (int)ThumbItem.EndMargin)
                    {
                        if (UseTextBox)
                        {
                            Cursor = Cursors.Arrow;
                            tip.IsOpen = false;
                            return;
                        }

                        if (IsHorizontal)
                        {
                            Cursor = Cursors.SizeWE;
                        }
                        else
                        {
                            Cursor = Cursors.SizeNS;
                        }
                    }
                    else
                    {
                        Cursor = Cursors.Hand;
                    }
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

                var thumbItem = ThumbItems[thumbId.type][thumbId.index];

                // The tip is reopened only when it is closed or shows another thumb's text, so
                // moving within one thumb leaves the open tip in place.
                if (!string.IsNullOrEmpty(thumbItem.Tooltip) &&
                    (!tip.IsOpen || thumbItem.Tooltip != (string)tip.Content))
                {
                    tip.IsOpen = false;
                    tip.Content = thumbItem.Tooltip;
                    tip.Placement = PlacementMode.Mouse;
                    tip.IsOpen = true;
                }
            }
            else
            {
                if (Cursor != Cursors.Arrow)
                {
                    Cursor = Cursors.Arrow;
                    tip.IsOpen = false;
                }
            }
        }

        private void PixelRuler_MouseLeave(object sender, MouseEventArgs e)
        {
            tip.IsOpen = false;
        }

        /// <summary>
        /// Capture lost during a drag ends it without a final MoveThumb, so no model update or
        /// table command is sent for that drag.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            if (mouseDown)
            {
                if (RulerSizerViewModel != null)
                {
                    RulerSizerViewModel.Visible = false;
                }

                mouseDown = false;
                mousePrevPos = null;
                mouseDownPos = null;
            }
        }

        protected Point GetPosition(MouseEventArgs e, IInputElement sender)
        {
            return e.GetPosition(sender);
        }

        protected Point GetPosition(MouseButtonEventArgs e, IInputElement sender)
        {
            return e.GetPosition(sender);
        }

        /// <summary>
        /// Clears the drag state first, so a press that hits no thumb leaves nothing tracked and
        /// later moves only update the hover cursor.
        /// </summary>
        private void PixelRuler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDown = false;
            trackingObject = null;
            mousePrevPos = GetPosition(e, (IInputElement)sender);

            if (mousePrevPos != null)
            {
                mouseDownPos = mousePrevPos;

                Point mousePos = mousePrevPos.Value;

                var selectedThumb = getSelectedThumb(mousePos);
                if (selectedThumb != null)
                {
                    if (UseTextBox)
                    {
                        if (selectedThumb.type == RulerThumbTypes.General)
                        {
                            if (selectedThumb.index == (int)ThumbItem.StartMargin ||
                                selectedThumb.index == (int)ThumbItem.EndMargin)
                            {
                                return;
                            }
                        }
                    }

                    trackingObject = selectedThumb;

                    var selectedThumbData = ThumbItems[selectedThumb.type][selectedThumb.index];
                    trackingObjectOriginMouseDelta = mousePos - new Point(selectedThumbData.location.X, selectedThumbData.location.Y);

                    // mouseDown is set before MoveThumb(0) so that margin update actions evaluated
                    // on press do not push anything to the model.
                    mouseDown = true;
                    tip.IsOpen = false;

                    CaptureMouse();

                    if (trackingObject != null)
                    {
                        // A zero delta still runs the update action's checks, and the event is
                        // marked handled only when that check accepts.
                        e.Handled = MoveThumb(trackingObject, 0);
                    }

                    // Shows the guide at the thumb's position before any movement, provided a
                    // RulerSizerViewModel is bound.
                    DragDashedRulerLine(0);
                }
            }
        }

        bool IsAltKeyDown()
        {
            return Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
        }

        /// <summary>
        /// Alt arrives as Key.System with the real key in SystemKey. The handlers are attached to
        /// the window with handledEventsToo, so they see the key even when another element handles
        /// it.
        /// </summary>
        private void PixelRuler_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System 
                && (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                && AltMode)
            {
                AltMode = false;
                InvalidateVisual();
            }
        }

        private void PixelRuler_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System
                && (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt))
            {
                // Alt only switches to arrow mode during a drag; pressing it while idle sets
                // AltMode to false.
                AltMode = mouseDown;
                if (AltMode)
                    InvalidateVisual();
            }
        }

        #endregion //Event methods

        /// <summary>
        /// Returns the first thumb, in the dictionary's enumeration order, whose geometry contains
        /// the point. Thumbs with null geometry (not drawn yet, or cleared when the table is gone)
        /// and kinds refused by CanInteractWithControl are skipped.
        /// </summary>
        private ThumbObject getSelectedThumb(Point mousePos)
        {
            foreach (var entry in ThumbItems)
            {
                var type = entry.Key;
                if (!CanInteractWithControl(type))
                    continue;

                foreach (var item in ThumbItems[type])
                {
                    if (item.itemGeometry != null && item.itemGeometry.FillContains(mousePos))
                    {
                        return new ThumbObject() { type = type, index = item.index };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Screen pixel delta along the ruler's axis, not corrected for right-to-left; callers
        /// apply FlipDeltaIfRightToLeft themselves.
        /// </summary>
        private double GetMouseDelta(Point mouseNew, Point mouseOld)
        {
            double delta = 0d;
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

        #region Drawing methods

        /// <summary>
        /// The clip is widened by pixelOffset so that half-pixel lines on the right and bottom
        /// edges are not cut; hasPushClip pairs it with exactly one Pop.
        /// </summary>
        protected void PushClipSelf(DrawingContext drawingContext)
        {
            drawingContext.PushClip(
                new RectangleGeometry(
                    new Rect(0, 0,
                    ActualWidth + pixelOffset, ActualHeight + pixelOffset)));
            hasPushClip = true;
        }

        protected void PopClipSelf(DrawingContext drawingContext)
        {
            if (hasPushClip)
                drawingContext.Pop();

            hasPushClip = false;
        }

        private bool hasMirrorTransform = false;
        /// <summary>
        /// Mirrors X around the page centre: x becomes 2c - x. For example, with PageStart 20 and
        /// Length 600 the centre is 320, so x 50 is drawn at 590. The matrices are applied left to
        /// right: translate, flip, translate back.
        /// </summary>
        protected void PushRightToLeft(DrawingContext drawingContext)
        {
            if (FlipRightToLeft)
            {
                double pageCenter = PageStart + Length / 2d;
                var translateToOrigin = new Matrix
                {
                    OffsetX = -pageCenter,
                    OffsetY = 0
                };

                var flip = new Matrix
                {
                    M11 = -1,
                    M12 = 0,
                    M21 = 0,
                    M22 = 1,
                    OffsetX = 0,
                    OffsetY = 0
                };

                var flipAndTranslateBack = new Matrix
                {
                    OffsetX = pageCenter,
                    OffsetY = 0
                };

                drawingContext.PushTransform(new MatrixTransform(translateToOrigin * flip* flipAndTranslateBack));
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
        /// Thickness of the ruler across its axis: Height when horizontal, Width when vertical.
        /// </summary>
        public double GetMarkMaxLength()
        {
            double markMaxLength = Height;

            markMaxLength = IsHorizontal ? Height : Width;

            return markMaxLength;
        }

        /// <summary>
        /// Converts model values to user units and then picks the tick spacing. Centimetre gives 1,
        /// 0.5 and 0.1, inch 1, 0.5 and 0.25, millimetre and any other unit 10, 5 and 1, and point
        /// 36, 36 and 6. Short rulers coarsen this: an inch ruler with Length 300 ends up with
        /// NumbersStep 2, Step 1 and SmallStep 1. Without a converter the raw model values and
        /// steps 10, 5 and 1 are used.
        /// </summary>
        protected void GetPropertyValuesInLocalUnits(double offset, out double ScaleLengthUserUnits, out double ScaleZeroPositionUserUnits, out double StartMarginUserUnits, out double EndMarginUserUnits)
        {
            ScaleLengthUserUnits = ScaleLength;

            double currentZero = ScaleZeroPosition;
            // In right-to-left mode the scale starts at the logical start margin rather than at
            // ScaleZeroPosition.
            if (FlipRightToLeft)
            {
                currentZero = StartMargin;
            }

            ScaleZeroPositionUserUnits = currentZero + StartGutter;
            StartMarginUserUnits = StartMargin + StartGutter;
            EndMarginUserUnits = EndMargin + EndGutter;

            if (ValueConverter != null)
            {
                ScaleLengthUserUnits = (double)ValueConverter.Convert(ScaleLength, typeof(double), null, null);
                ScaleZeroPositionUserUnits = (double)ValueConverter.Convert(currentZero + StartGutter, typeof(double), null, null);
                StartMarginUserUnits = (double)ValueConverter.Convert(StartMargin + StartGutter, typeof(double), null, null);
                // A text box moves the zero to the box's left edge. OnRender passes -PageStart, so
                // for Left 120, PageStart 20, Length 600 and ScaleLength 12000 the zero is 100 px,
                // which is 2000 model units, before conversion.
                if (TextBoxRectangle != null)
                {
                    double valueX = TextBoxRectangle.Value.Left + offset;
                    if (FlipRightToLeft)
                    {
                        valueX = Length - TextBoxRectangle.Value.Right - offset;
                    }
                    ScaleZeroPositionUserUnits = (double)ValueConverter.Convert((valueX) / Length * ScaleLength, typeof(double), null, null);
                }
                EndMarginUserUnits = (double)ValueConverter.Convert(EndMargin + EndGutter, typeof(double), null, null);

                if (ValueConverter.UserDisplayValueType == MiraLor.UnitType.Centimeter)
                {
                    NumbersStep = 1;
                    Step = 0.5;
                    SmallStep = 0.1;
                }
                else if (ValueConverter.UserDisplayValueType == MiraLor.UnitType.Inch)
                {
                    NumbersStep = 1;
                    Step = 0.5;
                    SmallStep = 0.25;
                }
                else if (ValueConverter.UserDisplayValueType == MiraLor.UnitType.Millimeter)
                {
                    NumbersStep = 10;
                    Step = 5;
                    SmallStep = 1;
                }
                else if (ValueConverter.UserDisplayValueType == MiraLor.UnitType.Point)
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

                // The thresholds are in pixels of Length, and each band only widens the spacing of
                // the unit defaults chosen above.
                if (Length < 175)
                {
                    NumbersStep *= 3;
                    Step *= 3;
                    SmallStep = Step;
                }
                else if (Length < 350)
                {
                    NumbersStep *= 2;
                    Step *= 2;
                    SmallStep = Step;
                }
                else if (Length < 510)
                {
                    SmallStep = Step;
                }
                else if (ValueConverter.UserDisplayValueType == MiraLor.UnitType.Millimeter && Length < 1510)
                {
                    SmallStep = Step;
                }
            }
            else
            {
                NumbersStep = 10;
                Step = 5;
                SmallStep = 1;
            }
        }
        /// <summary>
        /// Get the balloon defined page length
        /// </summary>
        protected double GetPageLength()
        {
            double factor = Length / (ScaleLength + BalloonPaneWidth);
            return Length - (BalloonPaneWidth * factor);
        }

        #region Rendering

        /// <summary>
        /// Convert.ToInt32 rounds halves to even (2.5 gives 2, 3.5 gives 4) and throws for values
        /// beyond the int range.
        /// </summary>
        static internal int Round(double x)
        {
            return Convert.ToInt32(x);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Arrow mode is decided here rather than in the input handlers, so holding the right
            // button during a left drag enables it on the next repaint.
            AltMode = false;

            if (mouseDown)
            {
                AltMode = IsAltKeyDown() || Mouse.RightButton == MouseButtonState.Pressed;
            }

            // Returns before anything is pushed or drawn, so thumb geometries from the previous
            // render are kept as they were.
            if (ScaleLength <= 0 || Length <= 0)
                return;

            // The clip is pushed before the mirror and popped after it in the finally block,
            // keeping the DrawingContext stack balanced even if drawing throws.
            PushClipSelf(drawingContext);
            PushRightToLeft(drawingContext);

            try
            {
                pixelOffset = 0.5d;
                double pageLength = GetPageLength();
                // X of the page start in pixels. Scrolling moves it left, while in right-to-left
                // mode the scroll sign is reversed and the balloon pane's pixel width is added
                // because the drawing is mirrored afterwards.
                double lengthOffset = -ScrollOffset + PageStart;
                if (FlipRightToLeft)
                {
                    double factor = Length / (ScaleLength + BalloonPaneWidth);
                    lengthOffset = ScrollOffset + PageStart + (BalloonPaneWidth * factor);
                }


                double ScaleLengthUserUnits, ScaleZeroPositionUserUnits, StartMarginUserUnits, EndMarginUserUnits;
                GetPropertyValuesInLocalUnits(-PageStart, out ScaleLengthUserUnits, out ScaleZeroPositionUserUnits, out StartMarginUserUnits, out EndMarginUserUnits);

                double markLength = GetMarkMaxLength();
                base.OnRender(drawingContext);

                // Margin positions in pixels from the page start, including the gutters. For
                // example, a 1 inch margin on an 8.5 inch scale with a 600 px page sits at about
                // 70.6 px.
                double lMarginPos = StartMarginUserUnits * pageLength / ScaleLengthUserUnits;
                double rMarginPos = pageLength - (EndMarginUserUnits * pageLength / ScaleLengthUserUnits);

                // A text box replaces the page margins with the box edges relative to PageStart;
                // in right-to-left mode both edges are mirrored within Length and swap roles.
                if (TextBoxRectangle != null)
                {
                    lMarginPos = TextBoxRectangle.Value.Left - PageStart;
                    rMarginPos = TextBoxRectangle.Value.Right - PageStart;
                    if (FlipRightToLeft)
                    {
                        rMarginPos = Length - (TextBoxRectangle.Value.Left - PageStart);
                        lMarginPos = Length - (TextBoxRectangle.Value.Right - PageStart);
                    }
                }

                // The band runs from 4 px below the edge to 10 px short of the far edge;
                // SegmentLength is its height.
                double topRulerPos = 4;
                double bottomRulerPos = markLength - 10;
                this.SegmentLength = (markLength - 10) - 4;
                double center = (bottomRulerPos + topRulerPos) / 2.0;

                DrawMainScaleRectangles(drawingContext, pageLength, lengthOffset, lMarginPos, rMarginPos, topRulerPos, bottomRulerPos, ScaleLengthUserUnits);

                // In arrow mode DrawMainScaleRectangles draws the distance arrows, so the ticks
                // and numbers are left out.
                if (!AltMode)
                {
                    RenderScaleMarks(drawingContext, ScaleLengthUserUnits, ScaleZeroPositionUserUnits, markLength, pageLength, lengthOffset, topRulerPos, bottomRulerPos, center);
                }

                // Table border thumbs are only drawn here for the vertical ruler; a horizontal
                // ruler is expected to handle them in a derived class. Without a table no border
                // thumb keeps a geometry, so none can be hit.
                if (HasTable && IsVertical)
                {
                    int thumbInd = 0;
                    foreach (RulerBorderInfo cell in CellBoxesList)
                    {
                        var drawing = DrawTableBorderThumb(cell, lengthOffset, topRulerPos, bottomRulerPos, pageLength, ScaleLengthUserUnits);
                        var origin = new Point(drawing.Bounds.Left, drawing.Bounds.Top);
                        DrawTableBorderThumbGeometry(cell, drawingContext, drawing, origin, thumbInd);

                        thumbInd++;
                    }

                    // When the table has fewer cells than before, the extra border thumbs lose
                    // their geometry so their old hit areas cannot be grabbed.
                    for (int i = thumbInd; i < ThumbItems[RulerThumbTypes.TableBorders].Count; i++)
                    {
                        ThumbItems[RulerThumbTypes.TableBorders][i].itemGeometry = null;
                    }
                }
                else if (!HasTable)
                {
                    foreach (var border in ThumbItems[RulerThumbTypes.TableBorders])
                    {
                        border.itemGeometry = null;
                    }
                }
            }
            finally
            {
                PopRightToLeft(drawingContext);

                PopClipSelf(drawingContext);
            }

            // Runs after the clip and mirror have been popped; it only refreshes the tooltip text.
            UpdateThumbTooltip();
        }


        /// <summary>
        /// The loop counter i is the distance from the scale zero in user units and is also the
        /// label printed. For example, with zero 1.0 inch and SmallStep 0.25, startStepCount is 4
        /// and i starts at -1.0, which is position 0 and skipped; i = 0 is then drawn at the margin
        /// with the label 0. Marks outside the open range (0, length) are skipped.
        /// </summary>
        protected virtual void RenderScaleMarks(DrawingContext drawingContext, double ScaleLengthUserUnits, double ScaleZeroPositionUserUnits, double MarkLength, double length, double lengthOffset, double topRuler, double bottomRuler, double center)
        {
            //if we have a table, the scale starts from the first column (for horizontal ruler)/ first row (for vertical ruler)
            if (HasTable)
            {
                double position;
                // In right-to-left mode the zero is taken from the last cell, measured from the
                // far end of the scale plus its MarginBefore, because the drawing is mirrored.
                if (FlipRightToLeft)
                {
                    var lastItem = CellBoxesList.Last();
                    var lastItemPosition = ScaleLength - lastItem.Position + lastItem.MarginBefore;
                    position = lastItemPosition;
                }
                else
                {
                    var firstItem = CellBoxesList.First();
                    var firstItemPosition = firstItem.Position + firstItem.MarginAfter;
                    position = firstItemPosition;
                }

                ScaleZeroPositionUserUnits = (double)ValueConverter.Convert(position, typeof(double), null, null);
            }

            int startStepCount = (int)Math.Round(ScaleZeroPositionUserUnits / SmallStep, 0);
            // The remainder of the zero after whole small steps, between -SmallStep/2 and
            // SmallStep/2; adding it back puts every tick exactly SmallStep apart from the zero.
            double currentZeroPosition = ScaleZeroPositionUserUnits - (startStepCount * SmallStep);

            for (double i = -(startStepCount * SmallStep); i < (ScaleLengthUserUnits - (startStepCount * SmallStep)); i += SmallStep)
            {
                double dUnit = i + (startStepCount * SmallStep) + currentZeroPosition;
                double markPosition = dUnit * length / ScaleLengthUserUnits;

                if (markPosition <= 0 || markPosition >= length)
                    continue;

                bool addNumber = DrawScaleMarks(drawingContext, lengthOffset, topRuler, bottomRuler, center, i, markPosition);

                if (i < length)
                {
                    if (addNumber)
                        DrawNumberMarks(drawingContext, MarkLength, lengthOffset, center, i, markPosition);
                }
            }
        }

        /// <summary>
        /// FormattedText.BuildGeometry is relatively costly, so geometries are reused per string.
        /// The cache is dropped when the text height changes, for example when the DPI scale
        /// changes. GeometryTextHeight starts at 0, so the first call starts a fresh cache.
        /// </summary>
        private Geometry GetTextGeometry(string text, FormattedText ft)
        {
            if (ft.Height != GeometryTextHeight)
            {
                _textGeometryList = new Dictionary<string, Geometry>();
                GeometryTextHeight = ft.Height;
            }
            if (!_textGeometryList.TryGetValue(text, out var result))
            {
                result = ft.BuildGeometry(new Point(0, 0));
                _textGeometryList.Add(text, result);
            }
            return result;
        }

        #region Table Boxes

        /// <summary>
        /// Border thumbs are matched to cells by position in the list. A new entry is set up once
        /// (update action, tooltip, created event), while its hit rectangle and location are
        /// refreshed and TableBorderMoved is raised on every render.
        /// </summary>
        protected virtual void DrawTableBorderThumbGeometry(RulerBorderInfo cell, DrawingContext drawingContext, DrawingGroup drawing, Point origin, int thumbIndex)
        {
            drawingContext.DrawDrawing(drawing);

            var borders = ThumbItems[RulerThumbTypes.TableBorders];

            var isNew = false;
            while (borders.Count <= thumbIndex)
            {
                borders.Add(new ThumbItemData());
                isNew = true;
            }

            var thumb = borders[thumbIndex];
            if (isNew)
            {
                thumb.type = RulerThumbTypes.TableBorders;
                thumb.index = thumbIndex;
                thumb.updateAction = MoveTableBorder;
                thumb.Tooltip = IsHorizontal ? QuareFen.Localization.Resources.SharedStrings.Ruler_TableColumBorder : QuareFen.Localization.Resources.SharedStrings.Ruler_TableRowBorder;
                RaiseTableBorderCreated(cell, thumb);
            }

            thumb.itemGeometry = new RectangleGeometry(drawing.Bounds);
            thumb.location = origin;

            RaiseTableBorderMoved(cell, thumb);
        }

        /// <summary>
        /// On release it executes MoveTableBorderCommand with the whole drag, mouseDownDelta
        /// converted to model units and negated back for right-to-left, and ignores the step delta
        /// it is passed. While dragging, it only checks that the thumb's rendered location plus
        /// that total stays between its neighbours. On a vertical ruler, downward drags (positive
        /// totals) are accepted without that check.
        /// </summary>
        private bool MoveTableBorder(double delta)
        {
            if (!mouseDown)
            {
                if (MoveTableBorderCommand != null && trackingObject != null)
                {
                    var newValue = mouseDownDelta / Length * (ScaleLength + BalloonPaneWidth);
                    newValue = FlipDeltaIfRightToLeft(newValue);

                    MoveTableBorderCommand.Execute(
                        new ТableResizeBorderArg()
                        {
                            BorderIndex = trackingObject.index,
                            Delta = newValue,
                            VerticalBorder = IsHorizontal
                        }
                        );
                }
            }
            else
            {
                if (IsVertical && mouseDownDelta > 0)
                {
                    return true;
                }

                var limit = GetTableThumbDragRange();
                if (System.MathExtensions.IsBetween(GetThumbLocation(TrackingThumb) + mouseDownDelta, limit.min, limit.max))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Neighbours are the adjacent thumbs by index, swapped in right-to-left mode. The limit is
        /// the neighbour's location plus or minus the two adjoining inner cell margins. For
        /// example, a previous thumb at 200 px with margins of 120 + 120 twips, Length 600 and
        /// ScaleLength 12000 gives a minimum of 212; a missing neighbour leaves that side
        /// unbounded.
        /// </summary>
        private (double min, double max) GetTableThumbDragRange()
        {
            var tableThumbs = ThumbItems[RulerThumbTypes.TableBorders];

            ThumbItemData prevItem = null;
            ThumbItemData nextItem = null;

            var thumb = TrackingThumb;
            int index = tableThumbs.IndexOf(thumb);

            double prevMargin = 0;
            double nextMargin = 0;

            var prevInd = index + (int)FlipDeltaIfRightToLeft(-1);
            var nextInd = index + (int)FlipDeltaIfRightToLeft(1);

            if (System.MathExtensions.IsBetween(prevInd, 0, CellBoxesList.Count - 1))
            {
                prevItem = tableThumbs[prevInd];
                if (FlipRightToLeft)
                {
                    prevMargin = CellBoxesList[index].MarginAfter + CellBoxesList[prevInd].MarginBefore;
                }
                else
                {
                    prevMargin = CellBoxesList[index].MarginBefore + CellBoxesList[prevInd].MarginAfter;
                }
            }

            if (System.MathExtensions.IsBetween(nextInd, 0, CellBoxesList.Count - 1))
            {
                nextItem = tableThumbs[nextInd];
                if (FlipRightToLeft)
                {
                    nextMargin = -(CellBoxesList[index].MarginAfter + CellBoxesList[nextInd].MarginBefore);
                }
                else
                {
                    nextMargin = -(CellBoxesList[index].MarginBefore + CellBoxesList[nextInd].MarginAfter);
                }
            }

            double vPrevMargin = TwipsToPixels(prevMargin);
            double vNextMargin = TwipsToPixels(nextMargin);

            return
                (
                    min: prevItem != null ? GetThumbLocation(prevItem) + vPrevMargin : double.MinValue,
                    max: nextItem != null ? GetThumbLocation(nextItem) + vNextMargin : double.MaxValue
                );
        }

        /// <summary>
        /// Collects the pixel positions, relative to the page start, of every thumb that has an
        /// update action, plus 0 and the page length, then sorts them. Each consecutive pair
        /// becomes one arrow; for example, stops 0, 72, 528 and 600 give three arrows.
        /// </summary>
        protected virtual List<RulerArrowInfo> GetArrowStops(double lengthOffset, double length, double unitsToPixels)
        {
            var stops = new int[] { Round(0), Round(length) };
            var cellStops = ThumbItems[RulerThumbTypes.TableBorders].Union(ThumbItems[RulerThumbTypes.General]).Where(x => x.updateAction != null).Select(x => Round(GetThumbLocation(x) - lengthOffset)).Union(stops).Distinct().ToList();
            cellStops.Sort();

            var arrowStops = new List<RulerArrowInfo>();
            var arrowFrom = 0;
            for (int index = 1, count = cellStops.Count; index < count; index++)
            {
                arrowStops.Add(new RulerArrowInfo(cellStops[arrowFrom], cellStops[index], Palette.OutsideMarginsFillBrush));
                arrowFrom++;
            }

            return arrowStops;
        }
        #endregion
        #region Drawing helpers

        /// <summary>
        /// needed because somehow certain shapes are not affected by the local to page transform, maybe because they are drawed on the rulerControl itself, not on the drawingContext
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="brush"></param>
        /// <param name="pen"></param>
        /// <param name="rect"></param>
        protected void DrawRectangleInDirection(DrawingContext drawingContext, Brush brush, Pen pen, Rect rect)
        {
            if(IsVertical)
            {
                rect = new Rect(rect.TopLeft.Y, rect.TopLeft.X, rect.Height, rect.Width);
            }
            drawingContext.DrawRectangle(brush, pen, rect);
        }

        /// <summary>
        /// Same swap as the overload above, but it returns a DrawingGroup so that table border
        /// thumbs can be composed and their bounds used for hit testing.
        /// </summary>
        protected DrawingGroup DrawRectangleInDirection(Brush brush, Pen pen, Rect rect)
        {
            if (IsVertical)
            {
                rect = new Rect(rect.TopLeft.Y, rect.TopLeft.X, rect.Height, rect.Width);
            }

            var group = new DrawingGroup();
            var geometryDrawing = new GeometryDrawing(brush, pen, new RectangleGeometry (rect));
            group.Children.Add(geometryDrawing);

            return group;
        }

        /// <summary>
        /// Draws in this order: a transparent full-height hit area, the page band in the
        /// outside-margin fill, the inside-margin band (or one band per table cell), arrows in Alt
        /// mode, a zero line, and finally the two margin thumbs. Coordinates are truncated to
        /// integers and then offset by half a pixel.
        /// </summary>
        private void DrawMainScaleRectangles(DrawingContext drawingContext, double length, double lengthOffset, double lMargin, double rMargin, double topRuler, double bottomRuler, double scaleLengthUserUnits)
        {
            Rect segment = new Rect();
            Rect left = new Rect();

            segment = new Rect(new Point((int)lengthOffset + pixelOffset, (int)topRuler + pixelOffset),new Point((int)(length + lengthOffset) + pixelOffset, (int)bottomRuler + pixelOffset));
            left = new Rect(new Point((int)(lMargin + lengthOffset) + pixelOffset, (int)topRuler + pixelOffset), new Point((int)(rMargin + lengthOffset) + pixelOffset, (int)bottomRuler + pixelOffset));

            // A Transparent brush, unlike null, counts for WPF hit testing, so the whole area
            // under the page receives mouse events even where nothing visible is drawn.
            Rect hiddenRect = new Rect(segment.TopLeft, new Size(segment.Width, ActualHeight));
            DrawRectangleInDirection(drawingContext, Brushes.Transparent, new Pen(null, 0), hiddenRect);

            DrawRectangleInDirection(drawingContext, Palette.OutsideMarginsFillBrush, Palette.WholeRulerBorderPen, segment);

            if (CellBoxesList == null || CellBoxesList.Count == 0)
            {
                DrawRectangleInDirection(drawingContext, Palette.InsideMarginsFillBrush, Palette.WholeRulerBorderPen, left);
            }
            else
            {
                double currentStart = 0;
                foreach (RulerBorderInfo cell in CellBoxesList)
                {
                    // A Left or Top border only marks where the first cell's content starts, after
                    // its MarginAfter; each later border closes the band that began at the
                    // previous border's inner edge.
                    if (cell.Border == RulerBorder.Left || cell.Border == RulerBorder.Top)
                    {
                        currentStart = (double)ValueConverter.Convert(cell.Position + cell.MarginAfter, typeof(double), null, null);
                        continue;
                    }

                    double prevCellPosition = currentStart * length / scaleLengthUserUnits;
                    double cellStart = (double)ValueConverter.Convert(cell.Position - cell.MarginBefore, typeof(double), null, null) * length / scaleLengthUserUnits;
                    
                    if (cellStart - prevCellPosition + 1 > 0)
                    {
                       
                        Rect insideMargin = new Rect(
                            (int)prevCellPosition + lengthOffset + pixelOffset,
                            (int)topRuler + pixelOffset,
                            (int)(cellStart - prevCellPosition + 1),
                            (int)(bottomRuler - topRuler));

                        // Mirroring moves only the rectangle's Location, which then marks its
                        // right edge, so the offset by -Width puts the left edge back in place.
                        insideMargin = MirrorRectIfRightToLeft(insideMargin);

                        if (FlipRightToLeft)
                        {
                            insideMargin.Offset(-insideMargin.Width, 0);
                        }

                        DrawRectangleInDirection(drawingContext, Palette.InsideMarginsFillBrush, Palette.WholeRulerBorderPen, insideMargin);
                    }
                    currentStart = (double)ValueConverter.Convert(cell.Position + cell.MarginAfter, typeof(double), null, null);
                }
            }

            if (AltMode)
            {
                var arrowStops = GetArrowStops(lengthOffset, length, length / ScaleLength);
                DrawArrowList(drawingContext, length, lengthOffset, (topRuler + bottomRuler) / 2, arrowStops, scaleLengthUserUnits);
            }

            //Left Zero
            if (lengthOffset < 0 && segment.Right > 0)
                DrawLineInDirection(drawingContext, 0, topRuler, 0, bottomRuler, Palette.WholeRulerBorderPen);


            DrawPageMarginThumb(ThumbItem.StartMargin, lengthOffset, lMargin, topRuler, bottomRuler);
            DrawPageMarginThumb(ThumbItem.EndMargin, lengthOffset, rMargin, topRuler, bottomRuler);

        }

        /// <summary>
        /// Mouse positions are not affected by the mirror transform pushed in OnRender, so in
        /// right-to-left mode the hit rectangle and location are mirrored by hand. The hit area is
        /// 4 px wide, centred on the margin. When ActiveStartEndMarginThumbs is false, the geometry
        /// is built from the default empty Rect and the location is left unchanged.
        /// </summary>
        private void DrawPageMarginThumb(ThumbItem thumbID, double lengthOffset, double rMargin, double topRuler, double bottomRuler)
        {
            Geometry g = null;
            Rect segment = new Rect();

            if(ActiveStartEndMarginThumbs)
            {
                if (IsHorizontal)
                {
                    segment = new Rect(
                        MirrorPointIfRightToLeft(new Point((int)(rMargin + lengthOffset - 2) - pixelOffset, (int)topRuler + pixelOffset)),
                        MirrorPointIfRightToLeft(new Point((int)(rMargin + lengthOffset + 2) + pixelOffset, (int)bottomRuler + pixelOffset)));

                    ThumbItems[RulerThumbTypes.General][(int)thumbID].location = MirrorPointIfRightToLeft(new Point(rMargin + lengthOffset, topRuler));
                }
                else
                {
                    segment = new Rect(
                        new Point((int)topRuler + pixelOffset, (int)(rMargin + lengthOffset - 2) - pixelOffset),
                        new Point((int)bottomRuler + pixelOffset, (int)(rMargin + lengthOffset + 2) + pixelOffset));

                    ThumbItems[RulerThumbTypes.General][(int)thumbID].location = new Point(topRuler, rMargin + lengthOffset);
                }
            }

            g = new RectangleGeometry(segment);

            ThumbItems[RulerThumbTypes.General][(int)thumbID].itemGeometry = g;

            RaiseMarginThumbMoved(ThumbItems[RulerThumbTypes.General][(int)thumbID]);
        }

        /// <summary>
        /// Covers the span from start for width model units with the outside-margin fill, inset by
        /// 1 px at each edge of the band. It returns an empty group when the width in pixels is not
        /// positive.
        /// </summary>
        protected virtual DrawingGroup ClearTableBorderMargin(double lengthOffset, double topRuler, double bottomRuler, double length, double scaleLengthUserUnits, double start, double width)
        {
            var result = new DrawingGroup();

            var segmentHeight = (int)(bottomRuler - topRuler);
            var lMargin = (double)ValueConverter.Convert(start, typeof(double), null, null) * length / scaleLengthUserUnits;
            var cell0width = (double)ValueConverter.Convert(width, typeof(double), null, null) * length / scaleLengthUserUnits;
            if (cell0width > 0)
            {
                Rect insideMargin = new Rect(
                    (int)(lMargin + lengthOffset) + pixelOffset,
                    (int)(topRuler + 1) + pixelOffset,
                    (int)cell0width,
                    segmentHeight - 2);

                result.Children.Add(DrawRectangleInDirection(Palette.OutsideMarginsFillBrush, null, insideMargin));
            }

            return result;
        }

        /// <summary>
        /// Builds a 10 by 12 box centred on the border's pixel position, with two 5 by 6 boxes in
        /// its top-left and bottom-right quarters. Its bounds become the thumb's hit rectangle in
        /// DrawTableBorderThumbGeometry.
        /// </summary>
        protected virtual DrawingGroup DrawTableBorderThumb(RulerBorderInfo cell, double lengthOffset, double topRuler, double bottomRuler, double length, double scaleLengthUserUnits)
        {
            var drawing = new DrawingGroup();

            double rulerCenter = (bottomRuler + topRuler) / 2;
            int halfHeight = 6;

            var pos = (double)ValueConverter.Convert(cell.Position, typeof(double), null, null) * length / scaleLengthUserUnits;

            var cellCenter = new Rect(new Point((int)(pos + lengthOffset - halfHeight + 1) + pixelOffset, (int)(rulerCenter - halfHeight) + pixelOffset), new Size(2 * halfHeight - 2, 2 * halfHeight));
            drawing.Children.Add(DrawRectangleInDirection(Palette.OutsideMarginsFillBrush, Palette.ThumbBorderPen, cellCenter));
            cellCenter = new Rect(cellCenter.Left, cellCenter.Top, halfHeight - 1, halfHeight);
            drawing.Children.Add(DrawRectangleInDirection(Palette.OutsideMarginsFillBrush, Palette.ThumbBorderPen, cellCenter));
            cellCenter = new Rect(cellCenter.Left + halfHeight - 1, cellCenter.Top + halfHeight, halfHeight - 1, halfHeight);
            drawing.Children.Add(DrawRectangleInDirection(Palette.OutsideMarginsFillBrush, Palette.ThumbBorderPen, cellCenter));

            return drawing;
        }

        protected void DrawArrowList(DrawingContext drawingContext, double length, double lengthOffset, double vRulerCenter, List<RulerArrowInfo> arrowStops, double scaleLengthUserUnits)
        {
            double markMaxLength = GetMarkMaxLength();

            StreamGeometry arrow = null;
            for (var i = 0; i < arrowStops.Count; i++)
            {
                // Gaps under 4 px get no arrow, and gaps under 12 px get no label. The label value
                // is negative (Start - End) and DrawNumberMarks prints its absolute value; for
                // example, 72 to 528 px on a 600 px, 8.5 inch page shows about 6.46 with units.
                if (Math.Abs(arrowStops[i].Start - arrowStops[i].End) >= 4)
                {
                    arrow = DrawArrowInDirection(
                        drawingContext,
                        (int)(arrowStops[i].Start + lengthOffset),
                        (int)vRulerCenter,
                        (int)(arrowStops[i].End + lengthOffset),
                        (int)vRulerCenter);
                    if (arrow != null)
                    {
                        drawingContext.DrawGeometry(Palette.ArrowFillBrush, Palette.ArrowBorderPen, arrow);
                        if (Math.Abs(arrowStops[i].Start - arrowStops[i].End) >= 12)
                        {
                            // The cast applies to the sum, so the midpoint uses integer division:
                            // 72 + 528 gives 300, and 73 + 528 also gives 300.
                            DrawNumberMarks(drawingContext, markMaxLength, lengthOffset, (int)vRulerCenter, (arrowStops[i].Start - arrowStops[i].End) / length * scaleLengthUserUnits, (int)(arrowStops[i].Start + arrowStops[i].End) / 2, arrowStops[i].BrushColor, true);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// dUnit is rounded to 3 decimals before the modulo checks because repeated i += SmallStep
        /// adds floating-point error. For example, with Step 0.5, 1.5 gets a long tick and 1.25 a
        /// short one. The return value tells the caller whether to draw a number.
        /// </summary>
        protected bool DrawScaleMarks(DrawingContext drawingContext, double lengthOffset, double topRuler, double bottomRuler, double center, double dUnit, double markPosition)
        {
            if (Math.Round(dUnit, 3) == 0)
                return DrawZero;

            double mStart = topRuler;
            double segmentStart = bottomRuler - 1;

            bool addLine = Math.Round(dUnit, 3) % Step == 0;
            bool addNumber = Math.Round(dUnit, 3) % NumbersStep == 0;


            if (Marks == MarksLocation.Up)
            {
                mStart = topRuler;
                segmentStart = addLine ? SegmentLength : (SegmentLength / 2.0);
            }

            if (Marks == MarksLocation.Down)
            {
                mStart = bottomRuler;
                segmentStart = addLine ? SegmentLength : (SegmentLength * 1.5);
            }

            Pen pen = Palette.InnerMarksPen;

            // In Center mode a numbered position gets two short ticks, one at each edge of the
            // band, drawn with the number pen; every other position gets a tick of 2 or 6 px
            // ending 3 px past the centre.
            if (Marks == MarksLocation.Center)
            {
                double markLength = 2;
                if (addLine)
                    markLength = 6;

                if (addNumber)
                {
                    mStart = topRuler + 1;
                    segmentStart = topRuler + 4;
                    pen = Palette.InnerMarksNumberPen;

                    DrawLineInDirection(drawingContext, (int)(markPosition + lengthOffset), (int)mStart, (int)(markPosition + lengthOffset), (int)segmentStart, pen);

                    mStart = bottomRuler - 1;
                    segmentStart = bottomRuler - 1 - 3;
                }
                else
                {
                    segmentStart = center + 3;
                    mStart = segmentStart - markLength;
                }
            }

            DrawLineInDirection(drawingContext, (int)(markPosition + lengthOffset), (int)mStart, (int)(markPosition + lengthOffset), (int)segmentStart, pen);

            return addNumber;
        }

        /// <summary>
        /// The text is formatted by the measure units manager from the absolute value in the
        /// current unit, in 7 pt Arial. With centred alignment the geometry is built around x = 0,
        /// which is why the background rectangle starts half the text width to the left.
        /// </summary>
        protected void DrawNumberMarks(DrawingContext drawingContext, double MarkLength, double lengthOffset, double center, double dUnit, double markPosition, Brush background = null, bool appendUnits = false)
        {
            if (Math.Round(dUnit, 3) == 0 && !DrawZero)
                return;

            string displayString = MiraLor.MeasureUnitsManager.GetUnitDisplayString((float)Math.Abs(dUnit), MiraLor.MeasureUnitsManager.CurrentUserMeasureUnit, appendUnits, MiraLor.MeasureUnitsManager.RoundingPrecisionDecimals, MiraLor.MeasureUnitsManager.TypeOfRounding);
            FormattedText ft = new FormattedText(displayString, System.Globalization.CultureInfo.CurrentCulture, FlowDirection,
                new Typeface("Arial"), DipHelper.PtToDip(7),
                Palette.NumbersBrush, QuareFen.Wpf.Utils.UIHelper.GetCurrentDPIScaleFactor());

            ft.SetFontWeight(FontWeights.Regular);
            ft.TextAlignment = TextAlignment.Center;

            double linex = 0;
            double liney = 0;

            // Up places the numbers along the far edge of the ruler, Down places them above the
            // tick segment, and Center centres them on the band with a 1 px shift.
            if (Marks == MarksLocation.Up)
            {
                linex = (int)markPosition;
                liney = MarkLength - ft.Height;
            }
            else if (Marks == MarksLocation.Down)
            {
                linex = (int)markPosition;
                liney = MarkLength - SegmentLength - ft.Height;
            }
            else if (Marks == MarksLocation.Center)
            {
                linex = (int)markPosition;
                liney = center - ft.Height/2d + 1;
            }

            // On a vertical ruler the text is rotated by -90 degrees, so it reads from bottom to
            // top, and the axis coordinate becomes a negated X in the rotated space. The two Pops
            // undo the rotation and the placement matrix.
            if (IsVertical)
            {
                RotateTransform rotate = new RotateTransform();
                rotate.Angle = -90;
                drawingContext.PushTransform(rotate);
                if (background != null)
                {
                    drawingContext.DrawRectangle(background, null,
                        new Rect(
                            -(int)(linex + lengthOffset + ft.Width / 2d + 1) - pixelOffset,
                            (int)liney + pixelOffset,
                            ft.Width + 2 + pixelOffset,
                            ft.Height + pixelOffset));
                }
                MatrixTransform transf = new MatrixTransform();
                if (!FlipRightToLeft)
                {
                    transf.Matrix = new Matrix(1, 0, 0, 1, -(int)(linex + lengthOffset) - pixelOffset, (int)liney + pixelOffset);
                }
                else
                {
                    transf.Matrix = new Matrix(-1, 0, 0, 1, -(int)(linex + lengthOffset) - pixelOffset, (int)liney + pixelOffset);
                }
                drawingContext.PushTransform(transf);
                var textGeometry = GetTextGeometry(displayString, ft);
                drawingContext.DrawGeometry(Palette.NumbersBrush, null, textGeometry);
                drawingContext.Pop();
                drawingContext.Pop();
            }
            else
            {
                Rect bkgRect = new Rect(
                    (int)(linex + lengthOffset - (ft.Width / 2d) - 1) + pixelOffset,
                    (int)liney + pixelOffset,
                    ft.Width + 2 + pixelOffset,
                    ft.Height + pixelOffset);

                if (background != null)
                {
                    drawingContext.DrawRectangle(background, null, bkgRect);
                }

                MatrixTransform transf = new MatrixTransform();
                // The -1 X scale mirrors the glyphs once more, so in right-to-left mode the text
                // reads normally inside the mirrored drawing.
                if (!FlipRightToLeft)
                {
                    transf.Matrix = new Matrix(1, 0, 0, 1, (int)(linex + lengthOffset) + pixelOffset, (int)liney + pixelOffset);
                }
                else
                {
                    transf.Matrix = new Matrix(-1, 0, 0, 1, (int)(linex + lengthOffset) + pixelOffset, (int)liney + pixelOffset);
                }
                drawingContext.PushTransform(transf);
                var textGeometry = GetTextGeometry(displayString, ft);
                drawingContext.DrawGeometry(Palette.NumbersBrush, null, textGeometry);
                drawingContext.Pop();
            }
        }

        protected void DrawLineInDirection(DrawingContext drawingContext, Point start, Point end, Pen pen)
        {
            DrawLineInDirection(drawingContext, start.X, start.Y, end.X, end.Y, pen);
        }

        /// <summary>
        /// Callers pass integer coordinates along and across the axis; vertical rulers swap them,
        /// and every point gets the half-pixel offset.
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
        /// Needs at least one point. The figure is filled, and it is closed only when draw_polygon
        /// is true; the remaining points are added as one polyline segment.
        /// </summary>
        private static void DrawAddPolygonOrPolyline(StreamGeometryContext context, Point[] points, bool draw_polygon)
        {
            context.BeginFigure(points[0], true, draw_polygon);

            context.PolyLineTo(points.Skip(1).ToArray(), true, false);
        }

        /// <summary>
        /// Builds two 4 px triangles whose tips sit on the start and end points and face outward,
        /// plus a connecting line. The horizontal line is inset 2 px at each end, while the
        /// vertical one runs tip to tip. The add* offsets are all zero.
        /// </summary>
        private StreamGeometry DrawArrowInDirection(DrawingContext drawingContext, double startX, double startY, double endX, double endY)
        {
            double addDxStart = 0;
            double addDyStart = 0;

            double addDxEnd = 0;
            double addDyEnd = 0;


            double size = 4;
            double half = 3;

            StreamGeometry geometry = new StreamGeometry();
            geometry.FillRule = FillRule.Nonzero;

            using (var context = geometry.Open())
            {
                if (IsHorizontal)
                {
                    Point[] pointsStart = {
                        new Point(startX + addDxStart + pixelOffset, startY + addDyStart + pixelOffset),
                        new Point(startX + size + addDxStart + pixelOffset, startY + addDyStart + pixelOffset - half),
                        new Point(startX + size + addDxStart + pixelOffset, startY + addDyStart + pixelOffset + half)
                    };
                    DrawAddPolygonOrPolyline(context, pointsStart, true);

                    Point[] pointsEnd = {
                        new Point(endX - addDxEnd + pixelOffset, endY + addDyEnd + pixelOffset),
                        new Point(endX - size - addDxEnd + pixelOffset, endY + addDyEnd  + pixelOffset + half),
                        new Point(endX - size - addDxEnd + pixelOffset, endY + addDyEnd  + pixelOffset - half) };
                    DrawAddPolygonOrPolyline(context, pointsEnd, true);

                    // line
                    context.BeginFigure(new Point(startX + 2 + addDyStart + pixelOffset, startY + addDyStart + pixelOffset), true, false);//false means unclosed
                    context.LineTo(new Point(endX - 2 + addDyEnd + pixelOffset, endY + addDyEnd + pixelOffset), true, false);
                }
                else
                {
                    Point[] pointsStart = {
                        new Point(startY + addDyStart + pixelOffset, startX + addDxStart + pixelOffset),
                        new Point(startY + half + addDyStart + pixelOffset, startX + addDxStart + pixelOffset + size),
                        new Point(startY - half + addDyStart + pixelOffset, startX + addDxStart + pixelOffset + size)
                    };
                    DrawAddPolygonOrPolyline(context, pointsStart, true);

                    Point[] pointsEnd = {
                        new Point(endY + addDyEnd + pixelOffset, endX - addDxEnd + pixelOffset),
                        new Point(endY - half + addDyEnd + pixelOffset, endX - addDxEnd + pixelOffset - size),
                        new Point(endY + half + addDyEnd + pixelOffset, endX - addDxEnd + pixelOffset - size)
                    };
                    DrawAddPolygonOrPolyline(context, pointsEnd, true);

                    context.BeginFigure(new Point(startY + addDyStart + pixelOffset, startX + addDxStart + pixelOffset), true, false);
                    context.LineTo(new Point(endY + addDyEnd + pixelOffset, endX - addDxEnd + pixelOffset), true, false);
                }
            }

            return geometry;
        }

        /// <summary>
        /// The displayed unit changed, so labels and step sizes are recomputed on the next render.
        /// </summary>
        private void MeasureUnitsManager_MeasureUnitChanged(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        private bool hasPushClip = false;
        private double GeometryTextHeight;

        #endregion


        #endregion


        #endregion

        /// <summary>
        /// Applies the same mirror as PushRightToLeft, x' = Length - x + 2 × PageStart, which maps
        /// between mouse and drawn coordinates; applying it twice returns the original point.
        /// </summary>
        protected Point MirrorPointIfRightToLeft(Point p)
        {
            if (!FlipRightToLeft)
                return p;

            return MirrorPoint(p, PageStart, Length);
        }

        protected Point MirrorPoint(Point p, double start, double width)
        {
            return new Point(width - p.X + 2d * start, p.Y);
        }

        protected Rect MirrorRectIfRightToLeft(Rect r)
        {
            if (!FlipRightToLeft)
                return r;

            return new Rect(MirrorPointIfRightToLeft(r.Location), r.Size);
        }

        protected double FlipDeltaIfRightToLeft(double val)
        {
            if (FlipRightToLeft)
                return -val;
            return val;
        }

        /// <summary>
        /// Locations of horizontal margin thumbs are stored in screen coordinates, so they are
        /// mirrored back to the logical axis here; vertical thumbs use Y directly.
        /// </summary>
        protected double GetThumbLocation(ThumbItemData x)
        {
            if (IsHorizontal)
                return MirrorPointIfRightToLeft(x.location).X;
            else
                return x.location.Y;
        }

        /// <summary>
        /// For example, with Length 600 and ScaleLength 12000, 240 twips is 12 px; the balloon pane
        /// is not included in this ratio.
        /// </summary>
        protected double TwipsToPixels(double twips)
        {
            return twips * Length / ScaleLength;
        }

        /// <summary>
        /// actualCount must be between 0 and the current count, otherwise RemoveRange throws.
        /// </summary>
        protected void RemoveExcessThumbItems(RulerThumbTypes type, int actualCount)
        {
            ThumbItems[type].RemoveRange(actualCount, ThumbItems[type].Count - actualCount);
        }
        /// <summary>
        /// The notification runs whether or not the action accepted the delta, and it only pushes
        /// to the model once the mouse is released.
        /// </summary>
        protected bool WrapUpdateActionWithNofity(double delta, Predicate<double> indentAction)
        {
            var result = indentAction(delta);
            NotifyUpdatePropertiesOnMouseUp();
            return result;
        }

        bool StartMarginUpdateAction(double delta) => WrapUpdateActionWithNofity(delta, StartMarginUpdate);
        bool EndMarginUpdateAction(double delta) => WrapUpdateActionWithNofity(delta, EndMarginUpdate);

        /// <summary>
        /// A positive delta widens the start margin. For example, 1440 plus 100 gives 1540, while a
        /// delta of -1500 would give -60 and is refused.
        /// </summary>
        bool StartMarginUpdate(double delta)
        {
            if (!VerifyMinWhiteSpace(ThumbItem.StartMargin, delta))
                return false;

            var result = StartMargin + delta;

            if (result < 0)
                return false;

            StartMargin = result;

            return true;
        }

        /// <summary>
        /// Dragging the end thumb toward the end (positive delta) narrows the end margin, which is
        /// why the white-space check receives -delta. For example, 1440 with a delta of 100 becomes
        /// 1340.
        /// </summary>
        bool EndMarginUpdate(double delta)
        {
            if (!VerifyMinWhiteSpace(ThumbItem.EndMargin, -delta))
                return false;

            var result = EndMargin - delta;

            if (result < 0)
                return false;

            EndMargin = result;

            return true;
        }

        /// <summary>
        /// Handler signatures for the ruler's thumb events; each receives the ThumbItemData whose
        /// geometry and location were just set, plus the cell for table borders.
        /// </summary>
        public delegate void GeneralThumbCreatedDelegate(ThumbItemData thumbItem);
        public delegate void GeneralThumbDoubleClickedDelegate(ThumbItemData thumbItem);
        public delegate void GeneralThumbMovedDelegate(ThumbItemData thumbItem);
        public delegate void MarginThumbMovedDelegate(ThumbItemData thumbItem);
        public delegate void TableBorderCreatedDelegate(RulerBorderInfo cell, ThumbItemData thumbItem);
        public delegate void TableBorderMovedDelegate(RulerBorderInfo cell, ThumbItemData thumbItem);
    }
}
