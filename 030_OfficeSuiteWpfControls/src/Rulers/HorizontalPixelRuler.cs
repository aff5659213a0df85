/*
 * Draws a horizontal ruler above a document page and turns mouse actions on it into edits of
 * paragraph indents, tab stops and column widths. Dependency properties bring in the indents, the
 * tab stop list, the column details and the page column settings, and most of them redraw the
 * control when they change. OnRender lays out every marker and records its geometry and anchor
 * point in the ThumbItems table inherited from PixelRuler, so markers have hit areas only after a
 * render. Each thumb has an updateAction delegate that takes a pixel delta and returns whether the
 * move is accepted. Indent actions change the indent properties at once; tab and column moves keep
 * an offset while the mouse is down and commit it through TabCommand or MoveColumnBorderCommand on
 * release. Right-to-left layouts are handled by mirroring points and rectangles and by swapping
 * left and right tab alignments.
 */
using static quarefen.MeasureTypes;
using QuareFen.Localization.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Wpf.Controls.Rulers
{
    /// <summary>
    /// Adds paragraph indent markers, user tab stops, column gap thumbs and table border thumbs on
    /// top of the base ruler's scale and margins.
    /// </summary>
    public class HorizontalPixelRuler : PixelRuler
    {
        /// <summary>
        /// Every field here is registered in the static constructor; the CLR properties below wrap
        /// them with GetValue/SetValue.
        /// </summary>
        public static readonly DependencyProperty FirstLineIndentProperty;
        public static readonly DependencyProperty LeftIndentProperty;
        public static readonly DependencyProperty RightIndentProperty;
        public static readonly DependencyProperty ParagraphPropertiesApplyCommandProperty;
        public static readonly DependencyProperty ColumnDetailsProperty;
        public static readonly DependencyProperty MoveColumnBorderCommandProperty;
        public static readonly DependencyProperty PageColumnSettingsProperty;
        public static readonly DependencyProperty TabStopsListProperty;
        public static readonly DependencyProperty SelectedAlignmentProperty;
        public static readonly DependencyProperty TabCommandProperty;
        public static readonly DependencyProperty ShouldShowParagraphControlsProperty;
        public static readonly DependencyProperty KeepIndentsInsideWhiteAreaProperty;
        public static readonly DependencyProperty KeepTabsInsideWhiteAreaProperty;

        /// <summary>
        /// Points to AutomationProperties.SetAutomationId once the static constructor has run; it
        /// tags drawn geometries with ids such as "Thumb LeftIndentThumb" or "TabStop 1".
        /// </summary>
        private static Action<DependencyObject, string> SetAutoId;

        public delegate void DoubleClickBetweenColumnsDelegate();

        /// <summary>
        /// Raised from MouseDblClick when a double click lands between the left and right edges of
        /// a column gap.
        /// </summary>
        public event DoubleClickBetweenColumnsDelegate DoubleClickBetweenColumns;

        protected void RaiseDoubleClickBetweenColumns()
        {
            if (DoubleClickBetweenColumns != null)
            {
                DoubleClickBetweenColumns();
            }
        }

        public delegate void TabStopCreatedDelegate(TabStop tabStop, ThumbItemData thumbItem);

        /// <summary>
        /// Raised by DrawTabStop the first time a thumb slot is created for a tab index; later
        /// renders raise TabStopMoved instead.
        /// </summary>
        public event TabStopCreatedDelegate TabStopCreated;

        protected void RaiseTabStopCreated(TabStop tabStop, ThumbItemData thumbItem)
        {
            if (TabStopCreated != null)
            {
                TabStopCreated(tabStop, thumbItem);
            }
        }

        public delegate void TabStopMovedDelegate(TabStop tabStop, ThumbItemData thumbItem);

        /// <summary>
        /// Raised by DrawTabStop on every non-ghost render of a tab, after its geometry, location
        /// and model position have been refreshed.
        /// </summary>
        public event TabStopMovedDelegate TabStopMoved;

        protected void RaiseTabStopMoved(TabStop tabStop, ThumbItemData thumbItem)
        {
            if (TabStopMoved != null)
            {
                TabStopMoved(tabStop, thumbItem);
            }
        }

        public delegate void TabStopDoubleClickedDelegate(ThumbItemData thumbItem);

        /// <summary>
        /// Raised from MouseDblClick when the click point lies inside a tab thumb's stored
        /// rectangle.
        /// </summary>
        public event TabStopDoubleClickedDelegate TabStopDoubleClicked;

        protected void RaiseTabStopDoubleClicked(ThumbItemData thumbItem)
        {
            if (TabStopDoubleClicked is not null)
            {
                TabStopDoubleClicked(thumbItem);
            }
        }

        static HorizontalPixelRuler()
        {
            // FirstLineIndent is stored relative to LeftIndent: OnRender and
            // GetIndentValuesInLocalUnits place the first-line marker at LeftIndent +
            // FirstLineIndent, so 720 and -360 put it at 360.
            FirstLineIndentProperty = DependencyProperty.Register("FirstLineIndent",
                typeof(double), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    0d,
                    InvalidateOnChanged
                    ));

            LeftIndentProperty = DependencyProperty.Register("LeftIndent",
                typeof(double), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    0d,
                    InvalidateOnChanged
                    ));

            RightIndentProperty = DependencyProperty.Register("RightIndent",
                typeof(double), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    0d,
                    InvalidateOnChanged
                    ));

            ParagraphPropertiesApplyCommandProperty = DependencyProperty.Register("ParagraphPropertiesApplyCommand",
                typeof(ICommand), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    null
                    ));

            // The column list uses the generic list callback, with the element type given, instead
            // of the plain InvalidateOnChanged used for scalar values.
            ColumnDetailsProperty = DependencyProperty.Register("ColumnDetails",
                typeof(BindingList<IPageColumnDetails>), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    null,
                    InvalidateOnChangedList<IPageColumnDetails>
                    ));

            MoveColumnBorderCommandProperty = DependencyProperty.Register("MoveColumnBorderCommand",
                typeof(ICommand), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    null
                    ));

            PageColumnSettingsProperty = DependencyProperty.Register("PageColumnSettings",
                typeof(IPageColumnSettings), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    null,
                    InvalidateOnChanged
                    ));

            // Routed through TabStopsListChanged, which forwards to the same generic list callback
            // with TabStop as the element type.
            TabStopsListProperty = DependencyProperty.Register("TabStopsList",
                typeof(BindingList<TabStop>), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    null,
                    TabStopsListChanged
                    ));

            // Registered under the name "TabAlignment" to match the CLR wrapper; it has no change
            // callback, so a new value causes no redraw and only sets the alignment of the next
            // tab added by a click.
            SelectedAlignmentProperty = DependencyProperty.Register("TabAlignment",
                typeof(TabAlignment), typeof(HorizontalPixelRuler),
                new PropertyMetadata(TabAlignment.Left)
                );

            TabCommandProperty = DependencyProperty.Register("TabCommand",
                typeof(ICommand), typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(
                    null
                    ));

            // Defaults to true; when false, OnRender skips indent and tab markers and the tab and
            // drag interaction getters below return false.
            ShouldShowParagraphControlsProperty = DependencyProperty.Register("ShouldShowParagraphControls",
                typeof(bool), typeof(HorizontalPixelRuler),
                new PropertyMetadata(true)
                );

            // No metadata is given, so both flags default to false and changing them does not
            // redraw.
            KeepIndentsInsideWhiteAreaProperty = DependencyProperty.Register("KeepIndentsInsideWhiteArea",
                typeof(bool), typeof(HorizontalPixelRuler));

            KeepTabsInsideWhiteAreaProperty = DependencyProperty.Register("KeepTabsInsideWhiteArea",
                typeof(bool), typeof(HorizontalPixelRuler));

            // Caches the static automation setter in a delegate so the drawing code can call it on
            // geometries and drawing groups alike.
            SetAutoId = AutomationProperties.SetAutomationId;

            // Replaces the desired height
            FrameworkElement.HeightProperty.OverrideMetadata(typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(32.0));
        }

        public HorizontalPixelRuler()
        {
        }

        /// <summary>
        /// A non-left button only redraws and skips the base handling. For the left button the base
        /// runs first, and the tab-adding handler then checks mouseDown and trackingObject, so if
        /// the base has started tracking a thumb no tab stop is added for that press.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                InvalidateVisual();
                return;
            }

            base.OnMouseDown(e);
            HorizontalPixelRuler_MouseDown(e.Source, e);
        }

        public double FirstLineIndent
        {
            get { return (double)GetValue(FirstLineIndentProperty); }
            set { SetValue(FirstLineIndentProperty, value); }
        }

        public double LeftIndent
        {
            get { return (double)GetValue(LeftIndentProperty); }
            set { SetValue(LeftIndentProperty, value); }
        }

        public double RightIndent
        {
            get { return (double)GetValue(RightIndentProperty); }
            set { SetValue(RightIndentProperty, value); }
        }

        public ICommand ParagraphPropertiesApplyCommand
        {
            get { return (ICommand)GetValue(ParagraphPropertiesApplyCommandProperty); }
            set { SetValue(ParagraphPropertiesApplyCommandProperty, value); }
        }

        public BindingList<IPageColumnDetails> ColumnDetails
        {
            get { return (BindingList<IPageColumnDetails>)GetValue(ColumnDetailsProperty); }
            set { SetValue(ColumnDetailsProperty, value); }
        }

        public ICommand MoveColumnBorderCommand
        {
            get { return (ICommand)GetValue(MoveColumnBorderCommandProperty); }
            set { SetValue(MoveColumnBorderCommandProperty, value); }
        }

        public IPageColumnSettings PageColumnSettings
        {
            get { return (IPageColumnSettings)GetValue(PageColumnSettingsProperty); }
            set { SetValue(PageColumnSettingsProperty, value); }
        }

        public virtual BindingList<TabStop> TabStopsList
        {
            get
            {
                return (BindingList<TabStop>)GetValue(TabStopsListProperty);
            }
            set
            {
                SetValue(TabStopsListProperty, value);
            }
        }

        public TabAlignment TabAlignment
        {
            get
            {
                return (TabAlignment)GetValue(SelectedAlignmentProperty);
            }

            set
            {
                SetValue(SelectedAlignmentProperty, value);
            }
        }

        public ICommand TabCommand
        {
            get { return (ICommand)GetValue(TabCommandProperty); }
            set { SetValue(TabCommandProperty, value); }
        }

        /// <summary>
        /// All three interaction getters mirror ShouldShowParagraphControls, so hiding paragraph
        /// controls also blocks adding tabs and dragging.
        /// </summary>
        private bool AllowAddingTabStops
        {
            get {return ShouldShowParagraphControls;}
        }

        public bool CanInteractWithTabControls
        {
            get { return ShouldShowParagraphControls; }
        }

        public override bool CanInteractWithDragControls
        {
            get { return ShouldShowParagraphControls; }
        }

        /// <summary>
        /// Tab thumbs ask CanInteractWithTabControls; all other thumb types keep the base rule.
        /// </summary>
        protected override bool CanInteractWithControl(RulerThumbTypes type)
        {
            if (type is RulerThumbTypes.Tabs)
            {
                return CanInteractWithTabControls;
            }
            else
            {
                return base.CanInteractWithControl(type);
            }
        }

        public bool ShouldShowParagraphControls
        {
            get { return (bool)GetValue(ShouldShowParagraphControlsProperty); }
            set { SetValue(ShouldShowParagraphControlsProperty, value); }
        }

        public bool KeepIndentsInsideWhiteArea
        {
            get { return (bool)GetValue(KeepIndentsInsideWhiteAreaProperty); }
            set { SetValue(KeepIndentsInsideWhiteAreaProperty, value); }
        }

        public bool KeepTabsInsideWhiteArea
        {
            get { return (bool)GetValue(KeepTabsInsideWhiteAreaProperty); }
            set { SetValue(KeepTabsInsideWhiteAreaProperty, value); }
        }

        /// <summary>
        /// False for a null list and for an empty one, so callers can index ColumnDetails[0] once
        /// this holds.
        /// </summary>
        protected bool HasColumns =>
            ColumnDetails is not null && ColumnDetails.Count > 0;

        /// <summary>
        /// Multi-column drawing and column hit testing need at least two entries; a single column
        /// is left to the base ruler's margin handling.
        /// </summary>
        protected bool HasMoreThanOneColumn =>
            HasColumns && ColumnDetails.Count > 1;

        /// <summary>
        /// Adds a tab stop where the user clicks in the lower half of the ruler, only when no drag
        /// is running, a TabCommand is bound, paragraph controls are shown and AltMode is off.
        /// </summary>
        private void HorizontalPixelRuler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!mouseDown
                && trackingObject == null
                && TabCommand != null && AllowAddingTabStops
                && !AltMode)
            {
                // GetPosition yields a nullable point; with no value the click is ignored.
                Point? pp = this.GetPosition(e, (IInputElement)sender);
                if (pp.HasValue)
                {
                    if (pp.Value.Y > this.Height / 2)
                    {
                        // the position of the first column tab is in zero point
                        double position = (pp.Value.X - _thumbItems[RulerThumbTypes.General][4].location.X) * ScaleLength / Length;

                        var args = new AddTabStopCommandArgs();

                        // Alignment and position are flipped for right-to-left layouts before the
                        // command sees them, so the command gets left-to-right values.
                        args.Alignment = FlipAlignment(TabAlignment);
                        args.Position = FlipDeltaIfRightToLeft(position);
                        // In a multi-column page the position is made relative to the cursor's
                        // column by subtracting the width plus gap of each earlier column.
                        if (PageColumnSettings != null && HasColumns)
                        {
                            int column = PageColumnSettings.CurrentCursorPageColumn;
                            if (column > 0)
                            {
                                double columnsShift = 0;
                                int i = 0;

                                // columnsShift is subtracted before the current column's own width
                                // is added: with widths 4000 and gaps 500 and column 1 current, i
                                // is 0 on the first pass (shift then becomes 4500) and 1 on the
                                // second, so 4500 is subtracted.
                                foreach (IPageColumnDetails cd in ColumnDetails)
                                {
                                    if (column == i)
                                    {
                                        args.Position -= columnsShift;
                                    }

                                    i++;

                                    columnsShift += cd.ColumnWidth + cd.ColumnSpace;
                                }
                            }

                            // A click outside 0..ColumnWidth of the cursor's column adds nothing;
                            // an out-of-range column index skips this check.
                            if (column >= 0 && column < ColumnDetails.Count)
                            {
                                if (args.Position < 0 || args.Position > ColumnDetails[column].ColumnWidth)
                                {
                                    return;
                                }
                            }
                        }

                        // The control does not change TabStopsList here; the command owns the
                        // change, and the redraw below shows the list once it has been updated.
                        TabCommand.Execute(args);

                        this.InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Routes the change notice by the thumb being dragged: with nothing tracked or a thumb for
        /// which IsSectionItem returns true, the base handles it; otherwise the paragraph apply
        /// command is run.
        /// </summary>
        public override void NotifyUpdateProperties()
        {
            if (trackingObject == null || trackingObject.IsSectionItem())
            {
                base.NotifyUpdateProperties();
            }
            else
            {
                NotifyUpdateParagraphProperties();
            }
        }

        /// <summary>
        /// Runs ParagraphPropertiesApplyCommand with a null parameter; with no command bound,
        /// nothing happens.
        /// </summary>
        private void NotifyUpdateParagraphProperties()
        {
            if (ParagraphPropertiesApplyCommand != null)
            {
                ParagraphPropertiesApplyCommand.Execute(null);
            }
        }

        /// <summary>
        /// Tests for a gap between columns first, then for a tab stop, and hands any other double
        /// click to the base; a hit sets Handled and returns at once.
        /// </summary>
        protected override void MouseDblClick(object sender, MouseButtonEventArgs e)
        {
            var pp = this.GetPosition(e, sender as IInputElement);
            pp = new Point(pp.X, pp.Y);

            if (HasMoreThanOneColumn)
            {
                // Column thumbs are read in groups of three per column, in the order OnRender adds
                // them: gap move thumb, left gap edge, right gap edge; the loop reads the left and
                // right edges of each group.
                int noColumns = ThumbItems[RulerThumbTypes.Columns].Count / 3;

                for (int i = 0; i < noColumns; i++)
                {
                    double minValue = ThumbItems[RulerThumbTypes.Columns][i * 3 + 1].location.X;
                    double maxValue = ThumbItems[RulerThumbTypes.Columns][i * 3 + 2].location.X;

                    // The test uses the stored edge locations in pixels, so it works only after a
                    // render has filled the Columns list.
                    if (minValue <= pp.X && pp.X <= maxValue)
                    {
                        RaiseDoubleClickBetweenColumns();
                        e.Handled = true;
                        return;
                    }
                }
            }

            // Tab hit areas are the bounding rectangles DrawTabStop stored, so a click anywhere in
            // a tab marker's box counts.
            foreach (var thumbItem in ThumbItems[RulerThumbTypes.Tabs])
            {
                if (thumbItem.itemGeometry.FillContains(pp))
                {
                    RaiseTabStopDoubleClicked(thumbItem);
                    e.Handled = true;
                    return;
                }
            }

            base.MouseDblClick(sender, e);
        }

        /// <summary>
        /// Rejects a drag that would leave no white space between the indents: with white space
        /// 9000, LeftIndent 1000, RightIndent 500 and FirstLineIndent 720, any delta of 6780 or
        /// more is refused. A negative first-line indent hangs left of LeftIndent, so it is left
        /// out of the sum.
        /// </summary>
        protected override bool VerifyMinWhiteSpace(ThumbItem movingObject, double delta)
        {
            double minWhiteSpace = GetWhiteSpaceLength();
            if (FirstLineIndent >= 0
                && minWhiteSpace <= RightIndent + LeftIndent + FirstLineIndent + delta)
            {
                return false;
            }
            else if (FirstLineIndent < 0
                && minWhiteSpace <= RightIndent + LeftIndent + delta)
            {
                return false;
            }

            // For the end margin and right indent thumbs the right indent may reach into the end
            // margin but not past the page edge, so EndMargin + RightIndent + delta must stay
            // non-negative.
            if (movingObject == ThumbItem.EndMargin || movingObject == ThumbItem.RightIndentThumb)
            {
                if (EndMargin + RightIndent + delta < 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The base fills the General list; this adds empty Columns and Tabs lists that
        /// DrawColumnBorderThumbGeometry and DrawTabStop grow as needed during rendering.
        /// </summary>
        protected override void InitThumbItems()
        {
            base.InitThumbItems();

            _thumbItems[RulerThumbTypes.Columns] = new List<ThumbItemData>();
            _thumbItems[RulerThumbTypes.Tabs] = new List<ThumbItemData>();

            SetupGeneralThumbTooltip(ThumbItem.FirstLineIndentThumb);
            SetupGeneralThumbTooltip(ThumbItem.HangingIndentThumb);
            SetupGeneralThumbTooltip(ThumbItem.LeftIndentThumb);
            SetupGeneralThumbTooltip(ThumbItem.RightIndentThumb);

            // The fixed slots 0 to 3 must match the integer values of the ThumbItem members that
            // DrawGeometry and OnRender use as indices into the same list, or a drag would run
            // another marker's update action.
            _thumbItems[RulerThumbTypes.General][0].updateAction = FirstLineIndentUpdateAction;
            RaiseGeneralThumbCreated(_thumbItems[RulerThumbTypes.General][0]);

            _thumbItems[RulerThumbTypes.General][1].updateAction = LeftIndentUpdateAction;
            RaiseGeneralThumbCreated(_thumbItems[RulerThumbTypes.General][1]);

            _thumbItems[RulerThumbTypes.General][2].updateAction = RightIndentUpdateAction;
            RaiseGeneralThumbCreated(_thumbItems[RulerThumbTypes.General][2]);

            _thumbItems[RulerThumbTypes.General][3].updateAction = HangingIndentUpdateAction;
            RaiseGeneralThumbCreated(_thumbItems[RulerThumbTypes.General][3]);
        }

        /// <summary>
        /// Only the left and right indent tooltips are rebuilt after the base refresh; the
        /// first-line and hanging tooltips keep what InitThumbItems gave them.
        /// </summary>
        protected override void UpdateThumbTooltip()
        {
            base.UpdateThumbTooltip();
            SetupGeneralThumbTooltip(ThumbItem.LeftIndentThumb);
            SetupGeneralThumbTooltip(ThumbItem.RightIndentThumb);
        }

        /// <summary>
        /// Draws the base ruler, then the table or column thumbs, then the indent markers and tab
        /// stops, all clipped to the control. Every marker position is computed in pixels from the
        /// page's scroll position and the pixels-per-unit ratio.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // A zero or negative scale or length would make the pixel ratios below divide by zero
            // or turn negative, so nothing is drawn.
            if (ScaleLength <= 0 || Length <= 0)
            {
                return;
            }

            double scaleLengthUserUnits = ScaleLength;

            double scaleZero = ScaleZeroPosition;
            if (FlipRightToLeft)
            {
                scaleZero = StartMargin;
            }
            double scaleZeroPositionUserUnits = scaleZero;
            double startMarginUserUnits = StartMargin;
            double endMarginUserUnits = EndMargin;
            // get current property values
            GetPropertyValuesInLocalUnits(0, out scaleLengthUserUnits, out scaleZeroPositionUserUnits,
                out startMarginUserUnits, out endMarginUserUnits);

            // calculate first line indent value in user units
            double flIndentUserUnits = LeftIndent + FirstLineIndent;

            // left indent as delta
            double leftIndentUserUnits = LeftIndent;

            // right indent as delta
            double rightIndentUserUnits = RightIndent;

            // get current values of indents
            GetIndentValuesInLocalUnits(out flIndentUserUnits, out leftIndentUserUnits, out rightIndentUserUnits);

            // The base scale and margins are drawn before the clip is pushed; the clip covers only
            // the paragraph and column layer.
            base.OnRender(drawingContext);

            // draw tabs part
            PushClipSelf(drawingContext);

            // The finally block pops the clip even if drawing throws, which keeps the
            // DrawingContext's push and pop calls balanced.
            try
            {
                double markMaxLength = GetMarkMaxLength();
                double length = GetPageLength();
                // lengthOffset is pixels per model unit: a 816 px page over 12240 units gives
                // about 0.0667, so a 1440-unit indent sits about 96 px from its origin.
                double lengthOffset = length / scaleLengthUserUnits;

                // The pixel x of the page's zero point moves left as the view scrolls; in
                // right-to-left mode it moves the other way and also skips the balloon pane, whose
                // width is converted with Length / (ScaleLength + BalloonPaneWidth).
                double dScaleZeroPosition = -ScrollOffset + PageStart;
                if (FlipRightToLeft)
                {
                    double localUnits = Length / (ScaleLength + BalloonPaneWidth);
                    dScaleZeroPosition = ScrollOffset + PageStart + BalloonPaneWidth * localUnits;
                }

                // eMargin is measured from the page's zero point, not from the control's left
                // edge; the right indent marker adds dScaleZeroPosition back.
                double sMargin = startMarginUserUnits * lengthOffset;
                double eMargin = length - endMarginUserUnits * lengthOffset;
                double topRuler = 4;
                double bottomRuler = markMaxLength - 10;

                // Rounding to SmallStep and adding the difference back always restores
                // startMarginUserUnits, so center is the pixel x of the start margin: with margin
                // 1450 and step 144, line is 10, difference 10, and the total is 1450 units.
                int line = (int)Math.Round(startMarginUserUnits / SmallStep, 0);
                double difference = startMarginUserUnits - line * SmallStep;
                double center = dScaleZeroPosition + (0 + line * SmallStep + difference) * lengthOffset;

                // When a text box is being edited, the indents are measured from its rectangle
                // instead of the page margins; in right-to-left mode its edges are mirrored about
                // Length with a 2 * PageStart correction.
                if (TextBoxRectangle.HasValue)
                {
                    if (FlipRightToLeft)
                    {
                        eMargin = Length - TextBoxRectangle.Value.Left + 2 * PageStart;
                        dScaleZeroPosition = ScrollOffset;
                        center = Length - TextBoxRectangle.Value.Right + 2 * PageStart + dScaleZeroPosition;
                    }
                    else
                    {
                        eMargin = TextBoxRectangle.Value.Right;
                        dScaleZeroPosition = -ScrollOffset;
                        center = TextBoxRectangle.Value.Left + dScaleZeroPosition;
                    }
                }

                // Shared mark index for table border thumbs and column thumbs; it grows only when
                // a thumb drawing is produced, so indices follow the drawing order.
                int currentMarkIndex = 0;

                // Margins of all cells are cleared in a first pass and thumbs drawn in a second,
                // so a later cell's cleared margin cannot paint over a thumb already drawn for an
                // earlier cell.
                if (HasTable)
                {
                    foreach (RulerBorderInfo info in CellBoxesList)
                    {
                        double r = info.Position;
                        // Left and top borders clear only the margin after the border; other
                        // borders also clear the margin before it, which starts MarginBefore units
                        // before the border position.
                        if (info.Border == RulerBorder.Left
                            || info.Border == RulerBorder.Top)
                        {
                            var clearAfterMargin = ClearTableBorderMargin(
                                       dScaleZeroPosition,
                                       topRuler,
                                       bottomRuler,
                                       length,
                                       scaleLengthUserUnits,
                                       r,
                                       info.MarginAfter);

                            if (clearAfterMargin != null)
                            {
                                drawingContext.DrawDrawing(clearAfterMargin);
                            }
                        }
                        else
                        {
                            var clearAfterMargin = ClearTableBorderMargin(
                                dScaleZeroPosition,
                                topRuler,
                                bottomRuler,
                                length,
                                scaleLengthUserUnits,
                                r,
                                info.MarginAfter);

                            if (clearAfterMargin != null)
                            {
                                drawingContext.DrawDrawing(clearAfterMargin);
                            }

                            var clearBeforeMargin = ClearTableBorderMargin(
                                dScaleZeroPosition,
                                topRuler,
                                bottomRuler,
                                length,
                                scaleLengthUserUnits,
                                r - info.MarginBefore,
                                info.MarginBefore);

                            if (clearBeforeMargin != null)
                            {
                                drawingContext.DrawDrawing(clearBeforeMargin);
                            }
                        }
                    }

                    foreach (RulerBorderInfo info in CellBoxesList)
                    {
                        // A border with no drawing group gets no thumb and does not use up a mark
                        // index.
                        var grp = DrawTableBorderThumb(info,
                            dScaleZeroPosition,
                            topRuler,
                            bottomRuler,
                            length,
                            scaleLengthUserUnits);

                        if (grp != null)
                        {
                            Point position = new Point(grp.Bounds.Left + grp.Bounds.Width / 2, grp.Bounds.Top + grp.Bounds.Height / 2);
                            DrawTableBorderThumbGeometry(info, drawingContext,
                                grp, position, currentMarkIndex);
                            currentMarkIndex++;
                        }
                    }
                }
                else if (HasMoreThanOneColumn)
                {
                    // crtPosition walks across the columns in pixels starting at the start margin,
                    // adding each column's width and gap, so k matches the column index.
                    double crtPosition = center;
                    int k = 0;
                    foreach (IPageColumnDetails pcd in ColumnDetails)
                    {
                        // draw column border (the columns themselves for the first and last)
                        double columnWidthInDefaultUnits = pcd.ColumnWidth * Length / ScaleLength;
                        double columnSpaceInDefaultUnits = pcd.ColumnSpace * Length / ScaleLength;

                        // For the column holding the cursor, center and eMargin are moved to that
                        // column's edges, so the indent markers and tabs drawn later are placed
                        // relative to the column rather than the page: with center 120 px, width
                        // 266.7 px and gap 33.3 px, column 1 starts at 420 px.
                        if (this.PageColumnSettings.CurrentCursorPageColumn == k)
                        {
                            center = crtPosition;
                            eMargin = crtPosition + columnWidthInDefaultUnits - dScaleZeroPosition;
                        }

                        // Only columns whose gap is visible get a cleared gap box and three
                        // thumbs; the mark index advances only when a thumb drawing is produced.
                        if (pcd.ColumnSpaceVisible == Visibility.Visible)
                        {
                            // Gaps narrower than 2 px are widened to 2 px for the cleared box so
                            // it stays visible.
                            double offsetThumb = columnSpaceInDefaultUnits;
                            if (offsetThumb < 2)
                            {
                                offsetThumb = 2;
                            }

                            Rect space = new Rect(
                                Math.Round(crtPosition + columnWidthInDefaultUnits) + pixelOffset,
                                topRuler + pixelOffset,
                                Math.Floor(offsetThumb),
                                bottomRuler - topRuler);

                            // clear background for the space between the columns
                            DrawRectangleInDirection(drawingContext, Palette.OutsideMarginsFillBrush, Palette.WholeRulerBorderPen, space);

                            // draw containing box for column space thumb
                            double colSpaceStart = crtPosition + columnWidthInDefaultUnits + columnSpaceInDefaultUnits / 2;
                            DrawingGroup columnSpaceThumbBorder = DrawColumnBorderThumb(topRuler, bottomRuler, colSpaceStart);

                            if (columnSpaceThumbBorder != null)
                            {
                                Point origin = new Point(columnSpaceThumbBorder.Bounds.Left + columnSpaceThumbBorder.Bounds.Width / 2, columnSpaceThumbBorder.Bounds.Top + columnSpaceThumbBorder.Bounds.Height / 2);

                                // The gap move thumb is dropped when the gap is under 32 px or the
                                // columns share one width, but its slot is still recorded so the
                                // three-per-column grouping read by MouseDblClick and
                                // MoveColumnBorder stays aligned.
                                if (columnSpaceInDefaultUnits < 32 || PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                                {
                                    columnSpaceThumbBorder = null;
                                }

                                DrawColumnBorderThumbGeometry(drawingContext, currentMarkIndex, origin, columnSpaceThumbBorder, SharedStrings.Ruler_ColumMove);
                                currentMarkIndex++;
                            }

                            // draw left thumb for column space
                            bool drawInvisible = false;

                            // Gaps of 2 px or less get edge thumbs drawn without a pen and placed
                            // outside the gap, as set up in DrawColumnWidthThumb.
                            if (columnSpaceInDefaultUnits <= 2)
                            {
                                drawInvisible = true;
                            }

                            colSpaceStart = crtPosition + columnWidthInDefaultUnits;
                            DrawingGroup columnSpaceThumbLeft = DrawColumnWidthThumb(topRuler, bottomRuler, colSpaceStart, true, drawInvisible);

                            if (columnSpaceThumbLeft != null)
                            {
                                Point origin = new Point(columnSpaceThumbLeft.Bounds.Left + columnSpaceThumbLeft.Bounds.Width / 2, columnSpaceThumbLeft.Bounds.Top + columnSpaceThumbLeft.Bounds.Height / 2);
                                DrawColumnBorderThumbGeometry(drawingContext, currentMarkIndex, origin, columnSpaceThumbLeft, SharedStrings.Ruler_ColumLeftSpace);
                                currentMarkIndex++;
                            }

                            // draw right thumb for column space
                            colSpaceStart = crtPosition + columnWidthInDefaultUnits + columnSpaceInDefaultUnits;
                            DrawingGroup columnSpaceThumbRight = DrawColumnWidthThumb(topRuler, bottomRuler, colSpaceStart, false, drawInvisible);

                            if (columnSpaceThumbRight != null)
                            {
                                Point origin = new Point(columnSpaceThumbRight.Bounds.Left + columnSpaceThumbRight.Bounds.Width / 2, columnSpaceThumbRight.Bounds.Top + columnSpaceThumbRight.Bounds.Height / 2);
                                DrawColumnBorderThumbGeometry(drawingContext, currentMarkIndex, origin, columnSpaceThumbRight, SharedStrings.Ruler_ColumRightSpace);
                                currentMarkIndex++;
                            }
                        }

                        crtPosition = crtPosition + columnWidthInDefaultUnits + columnSpaceInDefaultUnits;
                        k++;
                    }

                    // In AltMode the measurement arrows for the column layout are drawn along the
                    // middle of the ruler band.
                    if (AltMode)
                    {
                        List<RulerArrowInfo> arrowStops = GetArrowStopsColumns(dScaleZeroPosition, sMargin, eMargin, length, length / ScaleLength);
                        DrawArrowList(drawingContext, length, dScaleZeroPosition, (topRuler + bottomRuler) / 2, arrowStops, scaleLengthUserUnits);
                    }
                }

                // Indent markers and tab stops are drawn after the column layer, so they use the
                // center and eMargin chosen for the cursor's column.
                if (ShouldShowParagraphControls)
                {
                    // draw first indent symbol
                    Point start = new Point();
                    Point position = new Point();
                    List<LineSegment> segments = null;

                    // draw first indent symbol
                    start = new Point(center + flIndentUserUnits * lengthOffset, 0);
                    // In right-to-left multi-column layouts points are mirrored within the
                    // cursor's column, not across the whole page.
                    start = MirrorPointIfRightToLeft(start);
                    segments = CreateUppermark(start.X, start.Y, out position);
                    // The figure starts at the shifted corner from CreateUppermark, while the
                    // thumb's stored location is the marker's tip x, used as the drag anchor.
                    DrawGeometry(drawingContext, ThumbItem.FirstLineIndentThumb, RulerThumbTypes.General, position, start, segments);

                    // draw left indent symbol
                    start = new Point(center + leftIndentUserUnits * lengthOffset, bottomRuler + 2);
                    start = MirrorPointIfRightToLeft(start);
                    segments = CreateDownmark(start.X, start.Y, out position);
                    // The upward marker at the left indent is registered as the hanging indent
                    // thumb; the square drawn below it at the same x is the left indent thumb.
                    DrawGeometry(drawingContext, ThumbItem.HangingIndentThumb, RulerThumbTypes.General, position, start, segments);

                    // draw right indent symbol
                    start = new Point(dScaleZeroPosition + eMargin - rightIndentUserUnits * lengthOffset, bottomRuler + 2);
                    start = MirrorPointIfRightToLeft(start);
                    segments = CreateDownmark(start.X, start.Y, out position);

                    // The right indent marker is drawn and registered only when
                    // RightIndentProperty is data bound.
                    if (BindingOperations.IsDataBound(this, RightIndentProperty))
                    {
                        DrawGeometry(drawingContext, ThumbItem.RightIndentThumb, RulerThumbTypes.General, position, start, segments);
                    }

                    // draw left square
                    start = new Point(center + leftIndentUserUnits * lengthOffset, bottomRuler + 2);
                    start = MirrorPointIfRightToLeft(start);
                    // The 8 by 6 square is centred on the truncated left indent x and sits at the
                    // base of the hanging marker.
                    Point origin = new Point((int)start.X - 4 + pixelOffset, start.Y);
                    Point destination = new Point(origin.X + 8, origin.Y + 6);
                    RectangleGeometry leftIndentSquare = new RectangleGeometry(new Rect(origin, destination));
                    SetAutoId(leftIndentSquare, $"Thumb {ThumbItem.LeftIndentThumb}");
                    drawingContext.DrawGeometry(Palette.ThumbFillBrush, Palette.ThumbBorderPen, leftIndentSquare);

                    // The square's geometry and location go straight into the General slot given
                    // by the LeftIndentThumb value, as DrawGeometry does for the other markers.
                    ThumbItems[RulerThumbTypes.General][(int)ThumbItem.LeftIndentThumb].itemGeometry = leftIndentSquare;
                    ThumbItems[RulerThumbTypes.General][(int)ThumbItem.LeftIndentThumb].location = start;
                    RaiseGeneralThumbMoved(ThumbItems[RulerThumbTypes.General][(int)ThumbItem.LeftIndentThumb]);

                    // draw user tabstops
                    if (TabStopsList != null && TabStopsList.Count > 0)
                    {
                        for (int t = 0, k = TabStopsList.Count; t < k; t++)
                        {
                            TabStop ts = TabStopsList[t];

                            // A tab being dragged in pre-delete state is drawn once, at its
                            // committed position, with the delete pen and a refreshed thumb.
                            if (trackingObject != null &&
                                trackingObject.type == RulerThumbTypes.Tabs     &&
                                trackingObject.index == t                       &&
                                preDeleteState)
                            {
                                DrawTabStop(drawingContext,
                                    scaleLengthUserUnits,
                                    length,
                                    bottomRuler,
                                    center,
                                    t,
                                    ts,
                                    true,
                                    false);
                            }
                            else
                            {
                                // While a tab is being moved its committed position is drawn as a
                                // ghost with the delete pen; the normal draw below uses PositionTw
                                // + PositionOffsetTw.
                                if (ts.PositionOffsetTw != 0)
                                {
                                    DrawTabStop(drawingContext,
                                        scaleLengthUserUnits,
                                        length,
                                        bottomRuler,
                                        center,
                                        t,
                                        ts,
                                        true,
                                        true);
                                }

                                DrawTabStop(drawingContext,
                                    scaleLengthUserUnits,
                                    length,
                                    bottomRuler,
                                    center,
                                    t,
                                    ts,
                                    false,
                                    false);
                            }
                        }
                    }

                    // Trims the tab thumb list to the current tab count, so a removed tab loses
                    // its hit area; a null list trims it to zero.
                    RemoveExcessThumbItems(RulerThumbTypes.Tabs, TabStopsList?.Count ?? 0);
                }
            }
            finally
            {
                PopClipSelf(drawingContext);
            }
        }

        /// <summary>
        /// Draws one tab stop and, unless it is a ghost, creates or refreshes its thumb slot. The
        /// dScaleZeroPosition argument receives OnRender's center, the pixel origin of indents, and
        /// DrawTabThumb adds it to the tab's pixel offset.
        /// </summary>
        private void DrawTabStop(DrawingContext drawingContext,
            double ScaleLengthUserUnits,
            double length,
            double bottomRuler,
            double dScaleZeroPosition,
            int tabStopIndex,
            TabStop tabStop,
            bool markAsToBeDeleted,
            bool ghostDrawing)
        {
            // The marked draw uses the committed position; every other draw includes the drag
            // offset.
            long tabStopPositionTw = markAsToBeDeleted ? tabStop.PositionTw : tabStop.PositionTw + tabStop.PositionOffsetTw;

            DrawingGroup drw = DrawTabThumb(tabStop, dScaleZeroPosition, bottomRuler, length, ScaleLengthUserUnits, tabStopPositionTw, markAsToBeDeleted);

            if (drw != null)
            {
                SetAutoId(drw, $"TabStop {tabStopIndex + 1}");
                drawingContext.DrawDrawing(drw);

                if (!ghostDrawing)
                {
                    Point thumbOrigin = CalculateThumbOrigin(drw, tabStop.Alignment);

                    var tabItems = ThumbItems[RulerThumbTypes.Tabs];
                    // Slots are created lazily up to the tab's index; a slot is set up and
                    // TabStopCreated raised only the first time its index is reached.
                    bool needsInit = tabItems.Count <= tabStopIndex;
                    while (tabItems.Count <= tabStopIndex)
                    {
                        tabItems.Add(new ThumbItemData());
                    }

                    ThumbItemData thumbItem = tabItems[tabStopIndex];

                    if (needsInit)
                    {
                        thumbItem.type = RulerThumbTypes.Tabs;
                        thumbItem.index = tabStopIndex;
                        thumbItem.updateAction = MoveTabStop;
                        thumbItem.deleteAction = DeleteTabStop;
                        thumbItem.CanBeDeleted = true;

                        RaiseTabStopCreated(tabStop, thumbItem);
                    }

                    // The hit area is the drawing's bounding box; positionInModel keeps the
                    // committed position without the drag offset, which DeleteTabStop sends to
                    // identify the tab.
                    thumbItem.itemGeometry = new RectangleGeometry(drw.Bounds);
                    thumbItem.location = thumbOrigin;
                    thumbItem.positionInModel = new Twips(tabStop.PositionTw);

                    ApplyTabItemTooltip(thumbItem, tabStop.Alignment);

                    RaiseTabStopMoved(tabStop, thumbItem);
                }
            }
        }

        /// <summary>
        /// Deletes the tab under the tracked thumb by its model position, not by list index; with
        /// no command or no tracked thumb nothing happens.
        /// </summary>
        private void DeleteTabStop()
        {
            if (TabCommand != null && TrackingThumb is not null)
            {
                TabCommand.Execute(new DeleteTabStopCommandArgs { Position = TrackingThumb.positionInModel });
            }
        }

        /// <summary>
        /// Picks the point that stands for the tab on the ruler: the stem corner for left and right
        /// tabs (swapped in right-to-left mode) and the box centre for center, decimal and bar
        /// tabs; any other value keeps the centre.
        /// </summary>
        private Point CalculateThumbOrigin(DrawingGroup drw, TabAlignment alignment)
        {
            // update tab stop thumb data
            Point origin = new Point(drw.Bounds.Left + drw.Bounds.Width / 2,
                drw.Bounds.Top + drw.Bounds.Height / 2);

            switch (alignment)
            {
                case TabAlignment.Center:
                case TabAlignment.Decimal:
                case TabAlignment.Bar:
                    origin = new Point(drw.Bounds.Left + drw.Bounds.Width / 2,
                        drw.Bounds.Top + drw.Bounds.Height / 2);
                    break;

                case TabAlignment.Left:
                    if (FlipRightToLeft)
                    {
                        origin = drw.Bounds.TopRight;
                    }
                    else
                    {
                        origin = drw.Bounds.TopLeft;
                    }
                    break;
                case TabAlignment.Right:
                    if (FlipRightToLeft)
                    {
                        origin = drw.Bounds.TopLeft;
                    }
                    else
                    {
                        origin = drw.Bounds.TopRight;
                    }
                    break;
            }

            return origin;
        }

        /// <summary>
        /// When both right-to-left flags are set, the left and right tooltips are swapped, matching
        /// the swap FlipAlignment makes to the drawn shape.
        /// </summary>
        private void ApplyTabItemTooltip(ThumbItemData thumbItem, TabAlignment alignment)
        {
            switch (alignment)
            {
                case TabAlignment.Left:
                    if (FlipRightToLeft && FlipTabStopsInRTL)
                    {
                        thumbItem.Tooltip = SharedStrings.Ruler_TabStopRight;
                    }
                    else
                    {
                        thumbItem.Tooltip = SharedStrings.Ruler_TabStopLeft;
                    }
                    break;
                case TabAlignment.Center:
                    thumbItem.Tooltip = SharedStrings.Ruler_TabStopCenter;
                    break;
                case TabAlignment.Right:
                    if (FlipRightToLeft && FlipTabStopsInRTL)
                    {
                        thumbItem.Tooltip = SharedStrings.Ruler_TabStopLeft;
                    }
                    else
                    {
                        thumbItem.Tooltip = SharedStrings.Ruler_TabStopRight;
                    }
                    break;
                case TabAlignment.Decimal:
                    thumbItem.Tooltip = SharedStrings.Ruler_TabStopDecimal;
                    break;
                case TabAlignment.Bar:
                    thumbItem.Tooltip = SharedStrings.Ruler_TabStopBar;
                    break;
            }
        }

        /// <summary>
        /// With two or more columns the scale numbers start at the cursor's column: the zero moves
        /// past the width and gap of each earlier column before the base draws the marks.
        /// </summary>
        protected override void RenderScaleMarks(DrawingContext drawingContext, double ScaleLengthUserUnits, double ScaleZeroPositionUserUnits, double MarkLength, double length, double lengthOffset, double topRuler, double bottomRuler, double center)
        {
            if (HasMoreThanOneColumn)
            {
                double scaleZero = ScaleZeroPosition;
                int currentColumn = PageColumnSettings.CurrentCursorPageColumn;

                if (FlipRightToLeft)
                {
                    scaleZero = StartMargin;
                    // In right-to-left mode columns are counted from the other end: with 3
                    // columns, column 0 becomes 2.
                    currentColumn = ColumnDetails.Count - currentColumn - 1;
                }

                // An index past the end wraps around: 5 with 3 columns becomes 2.
                if (currentColumn >= ColumnDetails.Count)
                {
                    currentColumn %= ColumnDetails.Count;
                }

                for (int i = 0; i < currentColumn; i++)
                {
                    scaleZero += ColumnDetails[i].ColumnWidth + ColumnDetails[i].ColumnSpace;
                }

                // The summed model units are converted with ValueConverter before the base
                // receives them as the zero position.
                ScaleZeroPositionUserUnits = (Double)ValueConverter.Convert(scaleZero, typeof(double), null, null);
            }

            base.RenderScaleMarks(drawingContext, ScaleLengthUserUnits, ScaleZeroPositionUserUnits, MarkLength, length, lengthOffset, topRuler, bottomRuler, center);
        }

        /// <summary>
        /// Builds a closed path from the segments, draws it with the thumb brushes, and stores
        /// geometry and location in the slot whose index is the ThumbItem's integer value, so the
        /// target list must already hold that slot.
        /// </summary>
        private void DrawGeometry(DrawingContext drawingContext, ThumbItem item, RulerThumbTypes type, Point start, Point origin, List<LineSegment> segments)
        {
            var geometry = new PathGeometry(
                new List<PathFigure>()
                {
                        new PathFigure(
                            start,
                            segments,
                            true
                        )
                });

            SetAutoId(geometry, $"Thumb {item}");

            drawingContext.DrawGeometry(Palette.ThumbFillBrush, Palette.ThumbBorderPen, geometry);

            ThumbItems[type][(int)item].itemGeometry = geometry;
            ThumbItems[type][(int)item].location = origin;
            RaiseGeneralThumbMoved(ThumbItems[type][(int)item]);
        }

        /// <summary>
        /// Builds the drawing for one tab stop on an 8 px box whose bottom edge rests on
        /// bottomRuler. The lengthOffset argument is the pixel origin; start is the model position,
        /// converted with ValueConverter when one is set and then scaled to pixels by length /
        /// scaleLengthUserUnits.
        /// </summary>
        protected virtual DrawingGroup DrawTabThumb(TabStop tab, double lengthOffset, double bottomRuler, double length, double scaleLengthUserUnits, double start, bool toBeDeleted)
        {
            DrawingGroup res = new DrawingGroup();

            // An even size keeps size / 2 an exact integer, so center and decimal markers sit
            // evenly on their position.
            const int size = 8; // must be an even number
            double position = (ValueConverter != null ? (Double)ValueConverter.Convert(start, typeof(double), null, null) : start) * length / scaleLengthUserUnits;

            Pen pen = Palette.ThumbBorderPen;
            if (toBeDeleted)
            {
                pen = Palette.DeleteThumbPen;
            }

            // The alignment is flipped first, so a left tab in a flipped right-to-left layout is
            // drawn with the right tab shape.
            var alignment = FlipAlignment(tab.Alignment);

            switch (alignment)
            {
                case TabAlignment.Left:
                    // Left tab: a 1 px stem on the box's left edge and a bar along the bottom; at
                    // 96 px plus an origin of 120 with bottomRuler 20, the box is Rect(216, 13, 8,
                    // 8) before pixelOffset.
                    Rect t1 = new Rect((int)(position + lengthOffset) + pixelOffset, (int)(bottomRuler - size + 1) + pixelOffset, size, size);
                    t1 = MirrorRectIfRightToLeft(t1);

                    Rect bline1 = new Rect(t1.TopLeft, new Point(t1.BottomLeft.X + 1, t1.BottomLeft.Y));
                    res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, bline1));
                    Rect bline2 = new Rect(t1.BottomLeft, new Point(t1.BottomRight.X + 1, t1.BottomRight.Y + 1));
                    res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, bline2));
                    break;
                case TabAlignment.Center:
                    {
                        // Center tab: the box is centred on the position, the stem moves half a
                        // box to the middle, and the bottom bar is widened by 3 px and shifted 1
                        // px left.
                        Rect t2 = new Rect((int)(position + lengthOffset - size / 2) + pixelOffset, (int)(bottomRuler - size + 1) + pixelOffset, size, size);
                        t2 = MirrorRectIfRightToLeft(t2);
                        // Mirroring leaves the box one width off in right-to-left mode, so it is
                        // shifted back by its width.
                        if (FlipRightToLeft)
                        {
                            t2.Offset(-t2.Width, 0);
                        }

                        Rect leftLine1 = new Rect(t2.TopLeft, new Point(t2.BottomLeft.X + 1, t2.BottomLeft.Y));
                        leftLine1.Offset(size / 2, 0);
                        res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, leftLine1));
                        Rect leftLine2 = new Rect(t2.BottomLeft, new Point(t2.BottomRight.X + 3, t2.BottomRight.Y + 1));
                        leftLine2.Offset(-1, 0);
                        res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, leftLine2));
                    }
                    break;
                case TabAlignment.Right:
                    {
                        // Right tab: the box ends at the position, with the stem on its right
                        // edge; right-to-left mode shifts it by two widths after mirroring.
                        Rect t3 = new Rect((int)(position + lengthOffset - size) + pixelOffset, (int)(bottomRuler - size + 1) + pixelOffset, size, size);
                        t3 = MirrorRectIfRightToLeft(t3);
                        if (FlipRightToLeft)
                        {
                            t3.Offset(-t3.Width * 2, 0);
                        }

                        Rect rightLine1 = new Rect(t3.TopRight, new Point(t3.BottomRight.X + 1, t3.BottomRight.Y));
                        res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, rightLine1));
                        Rect rightLine2 = new Rect(t3.BottomLeft, new Point(t3.BottomRight.X + 1, t3.BottomRight.Y + 1));
                        res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, rightLine2));
                    }
                    break;
                case TabAlignment.Decimal:
                    {
                        // Decimal tab: the center tab shape plus a 1 px dot placed 3 px up beside
                        // the bar's right end.
                        Rect t3 = new Rect((int)(position + lengthOffset - size / 2) + pixelOffset, (int)(bottomRuler - size + 1) + pixelOffset, size, size);
                        t3 = MirrorRectIfRightToLeft(t3);
                        if (FlipRightToLeft)
                        {
                            t3.Offset(-t3.Width, 0);
                        }

                        Rect leftLine1 = new Rect(t3.TopLeft, new Point(t3.BottomLeft.X + 1, t3.BottomLeft.Y));
                        leftLine1.Offset(size / 2, 0);
                        res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, leftLine1));
                        Rect leftLine2 = new Rect(t3.BottomLeft, new Point(t3.BottomRight.X + 3, t3.BottomRight.Y + 1));
                        leftLine2.Offset(-1, 0);
                        res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, leftLine2));

                        var rightLine = new Rect(t3.BottomRight, new Point(t3.BottomRight.X + 1, t3.BottomRight.Y + 1));
                        rightLine.Offset(1, -3);
                        res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, rightLine));
                    }
                    break;
                case TabAlignment.Bar:
                    // Bar tab: a single vertical stem at the position with no bottom bar; any
                    // other alignment gives an empty drawing group.
                    Rect t4 = new Rect((int)(position + lengthOffset) + pixelOffset, (int)(bottomRuler - size + 1) + pixelOffset, size, size);
                    t4 = MirrorRectIfRightToLeft(t4);
                    Rect barLine = new Rect(t4.TopLeft, new Point(t4.BottomLeft.X + 1, t4.BottomLeft.Y + 1));
                    res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, barLine));
                    break;
                default:
                    break;
            }

            return res;
        }

        /// <summary>
        /// Update action for tab thumbs. While the mouse is down it turns the drag into a model
        /// offset on the tab and returns whether the move is accepted; after release it commits
        /// that offset through TabCommand and returns true.
        /// </summary>
        private bool MoveTabStop(double delta)
        {
            if (!mouseDown)
            {
                if (TabCommand != null && trackingObject != null)
                {
                    if (trackingObject.type is RulerThumbTypes.Tabs)
                    {
                        int tag = trackingObject.index;
                        // The committed move sends the tab's accumulated PositionOffsetTw and its
                        // index; the offset is not cleared here.
                        TabCommand.Execute(new MoveTabStopCommandArgs() { DeltaDistance = new Twips(TabStopsList[tag].PositionOffsetTw), ThumbIndex = tag });
                    }
                }
            }
            else
            {
                // The tracked thumb's index is the TabStopsList index, as DrawTabStop assigned it.
                int tabStopsListIndex = trackingObject.index;
                if (TabStopsList == null || TabStopsList.Count <= tabStopsListIndex)
                {
                    return false;
                }

                // fact turns pixels into model units: with Length 800, ScaleLength 12000 and no
                // balloon pane it is 15, so a 20 px drag is 300 units.
                double fact = 1 / Length * (ScaleLength + BalloonPaneWidth);
                double setChangeMrg = mouseDownDelta * fact;
                // The candidate is measured from the page edge by adding StartMargin: a tab at
                // 2000 with margin 1440 dragged 300 units lands at 3740.
                double setChangeMrgPosition = TabStopsList[tabStopsListIndex].PositionTw + setChangeMrg + StartMargin;

                // With KeepTabsInsideWhiteArea the tab must stay between the margins, for example
                // 1440 to 10560 on a 12000-unit page; otherwise anywhere on the page.
                bool ret = KeepTabsInsideWhiteArea ? setChangeMrgPosition.IsBetween(StartMargin, ScaleLength - EndMargin) : setChangeMrgPosition.IsBetween(0, ScaleLength);
                if (ret)
                {
                    TabStopsList[tabStopsListIndex].PositionOffsetTw = (int)setChangeMrg;
                }
                else if (KeepTabsInsideWhiteArea)
                {
                    // Out of range, the position is clamped to the nearest margin and the offset
                    // is rebuilt from the mouse-down point, keeping the drag direction's sign.
                    double clampedOldPosition = setChangeMrgPosition.Clamp(StartMargin, ScaleLength - EndMargin);
                    double mdBegin = (mouseDownPos.Value.X - PageStart) * fact;
                    double diff = trackingObjectOriginMouseDelta.Value.X * fact;
                    double clampedOffset = Math.Abs(clampedOldPosition - mdBegin + diff) * Math.Sign(mouseDownDelta);
                    // A clamped offset equal to the stored one is reported as no move;
                    // dashLineDelta gets the clamped offset back in pixels.
                    ret = TabStopsList[tabStopsListIndex].PositionOffsetTw == Convert.ToInt32(clampedOffset) ? false : true;
                    TabStopsList[tabStopsListIndex].PositionOffsetTw = Convert.ToInt32(clampedOffset);
                    dashLineDelta = clampedOffset / fact;
                }

                return ret;
            }

            return true;
        }

        /// <summary>
        /// Builds a downward-pointing pentagon 8 px tall whose tip lies on xoffset: for x 100 and y
        /// 0 the corners are 96,0 96,4 100,8 104,4 104,0, each plus pixelOffset. Coordinates are
        /// truncated to whole pixels before pixelOffset is added.
        /// </summary>
        private List<LineSegment> CreateUppermark(double xoffset, double yoffset, out Point start)
        {
            var segments = new List<LineSegment>();

            xoffset = xoffset - 5;

            // the first point has to be moved here from the DrawGeometry function to help estimate the indentSquare in the correct position
            start = new Point(((int)xoffset) + 1 + PixelRuler.pixelOffset, PixelRuler.pixelOffset + (int)yoffset);

            // The returned start is also the first segment, and the closed figure in DrawGeometry
            // joins the last corner back to it.
            segments.Add(new LineSegment(start, true));
            segments.Add(new LineSegment(new Point(((int)xoffset) + 1 + PixelRuler.pixelOffset, ((int)(4 + yoffset)) + PixelRuler.pixelOffset), true));
            segments.Add(new LineSegment(new Point(((int)(xoffset + 5)) + PixelRuler.pixelOffset, PixelRuler.pixelOffset + ((int)(8 + yoffset))), true));
            segments.Add(new LineSegment(new Point(((int)(xoffset + 9)) + PixelRuler.pixelOffset, PixelRuler.pixelOffset + ((int)(4 + yoffset))), true));
            segments.Add(new LineSegment(new Point(((int)(xoffset + 9)) + PixelRuler.pixelOffset, PixelRuler.pixelOffset + (int)yoffset), true));

            return segments;
        }

        /// <summary>
        /// Mirror of CreateUppermark: the pentagon points up, its base at yoffset and its tip 8 px
        /// above, at the same x.
        /// </summary>
        private List<LineSegment> CreateDownmark(double xoffset, double yoffset, out Point start)
        {
            var segments = new List<LineSegment>();

            xoffset = xoffset - 5;

            // the first point has to be moved here from the DrawGeometry function to help estimate the indentSquare in the correct position
            start = new Point(((int)xoffset) + 1 + PixelRuler.pixelOffset, ((int)yoffset) + PixelRuler.pixelOffset);

            segments.Add(new LineSegment(start, true));
            segments.Add(new LineSegment(new Point(((int)xoffset) + 1 + PixelRuler.pixelOffset, ((int)(-4 + yoffset)) + PixelRuler.pixelOffset), true));
            segments.Add(new LineSegment(new Point(((int)(xoffset + 5)) + PixelRuler.pixelOffset, ((int)(-8 + yoffset)) + PixelRuler.pixelOffset), true));
            segments.Add(new LineSegment(new Point(((int)(xoffset + 9)) + PixelRuler.pixelOffset, ((int)(-4 + yoffset)) + PixelRuler.pixelOffset), true));
            segments.Add(new LineSegment(new Point(((int)(xoffset + 9)) + PixelRuler.pixelOffset, ((int)yoffset) + PixelRuler.pixelOffset), true));

            return segments;
        }

        /// <summary>
        /// Returns the first-line indent as an absolute offset from the start margin (LeftIndent +
        /// FirstLineIndent) and the other two as they are, converted with ValueConverter when one
        /// is set.
        /// </summary>
        protected void GetIndentValuesInLocalUnits(out double FirstLineIndentUserUnits, out double LeftIndentUserUnits, out double RightIndentUserUnits)
        {
            // calculate first line indent value in user units
            FirstLineIndentUserUnits = LeftIndent + FirstLineIndent;

            // left indent as delta
            LeftIndentUserUnits = LeftIndent;

            // right indent as delta
            RightIndentUserUnits = RightIndent;

            if (ValueConverter != null)
            {
                FirstLineIndentUserUnits = (Double)ValueConverter.Convert(LeftIndent + FirstLineIndent, typeof(double), null, null);
                LeftIndentUserUnits = (Double)ValueConverter.Convert(LeftIndent, typeof(double), null, null);
                RightIndentUserUnits = (Double)ValueConverter.Convert(RightIndent, typeof(double), null, null);
            }
        }

        /// <summary>
        /// Builds the pixel spans for AltMode arrows in a multi-column page: outside area up to the
        /// start margin, then columns as inside spans and gaps as outside spans, then the rest up
        /// to length. Tables or a single column give an empty list.
        /// </summary>
        protected List<RulerArrowInfo> GetArrowStopsColumns(double lengthOffset, double lMargin, double rMargin, double length, double unitsToPixels)
        {
            if (!HasTable && HasMoreThanOneColumn)
            {
                var ret = new List<RulerArrowInfo>();

                bool firstColumn = true;
                double localStart = 0;

                foreach (IPageColumnDetails cd in ColumnDetails)
                {
                    if (firstColumn)
                    {
                        // The first column's gap is always added as a span; later gaps are added
                        // only when visible, and a hidden gap adds no width to localStart.
                        ret.Add(new RulerArrowInfo(0, lMargin, Palette.OutsideMarginsFillBrush));
                        ret.Add(new RulerArrowInfo(lMargin, lMargin + cd.ColumnWidth * unitsToPixels, Palette.InsideMarginsFillBrush));
                        ret.Add(new RulerArrowInfo(lMargin + cd.ColumnWidth * unitsToPixels, lMargin + (cd.ColumnWidth + cd.ColumnSpace) * unitsToPixels, Palette.OutsideMarginsFillBrush));
                        localStart += cd.ColumnWidth + cd.ColumnSpace;
                        firstColumn = false;
                    }
                    else
                    {
                        // Later columns start at lMargin plus the width and gap already walked:
                        // with lMargin 96 px, ratio 0.0667, widths 3000 and gaps 600, the second
                        // column spans 336 to 536 px.
                        ret.Add(new RulerArrowInfo(lMargin + localStart * unitsToPixels, lMargin + (localStart + cd.ColumnWidth) * unitsToPixels, Palette.InsideMarginsFillBrush));
                        if (cd.ColumnSpaceVisible == Visibility.Visible)
                        {
                            ret.Add(new RulerArrowInfo(lMargin + (localStart + cd.ColumnWidth) * unitsToPixels, lMargin + (localStart + cd.ColumnWidth + cd.ColumnSpace) * unitsToPixels, Palette.OutsideMarginsFillBrush));
                            localStart += cd.ColumnWidth + cd.ColumnSpace;
                        }
                        else
                        {
                            localStart += cd.ColumnWidth;
                        }
                    }
                }

                ret.Add(new RulerArrowInfo(lMargin + localStart * unitsToPixels, length, Palette.OutsideMarginsFillBrush));

                return ret;
            }

            return new List<RulerArrowInfo>();
        }

        /// <summary>
        /// In a multi-column page without a table the base arrows are replaced by an empty list;
        /// OnRender draws the column arrows itself through GetArrowStopsColumns.
        /// </summary>
        protected override List<RulerArrowInfo> GetArrowStops(
            double lengthOffset, double length, double unitsToPixels)
        {
            if (!HasTable && HasMoreThanOneColumn)
            {
                return new List<RulerArrowInfo>();
            }

            return base.GetArrowStops(lengthOffset, length, unitsToPixels);
        }

        /// <summary>
        /// Draws the gap move thumb as a 10 by 12 box centred on start, with two 5 by 6 boxes at
        /// its top left and bottom right forming a checker.
        /// </summary>
        protected virtual DrawingGroup DrawColumnBorderThumb(double topRuler, double bottomRuler, double start)
        {
            DrawingGroup res = new DrawingGroup();

            // An even size makes the box halves meet on whole pixels.
            const int size = 6; // must be an even number
            double middle = (bottomRuler + topRuler) / 2;

            double position = start;

            Rect borderBox = new Rect((int)(position - size + 2) + pixelOffset, (int)(middle - size) + pixelOffset, 2 * size - 2, 2 * size);
            res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, Palette.ThumbBorderPen, borderBox));

            borderBox = new Rect(borderBox.Left, borderBox.Top, size - 1, size);
            res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, Palette.ThumbBorderPen, borderBox));
            borderBox = new Rect(borderBox.Left + size - 1, borderBox.Top + size, size - 1, size);
            res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, Palette.ThumbBorderPen, borderBox));

            return res;
        }

        /// <summary>
        /// Draws an L-shaped corner mark at a gap edge. Visible marks sit inside the gap, the left
        /// edge mark 4 px right of start and the right one 7 px left (size / 2 is 2 with integer
        /// division); for tiny gaps these shifts are reversed so the marks sit outside the gap.
        /// </summary>
        protected virtual DrawingGroup DrawColumnWidthThumb(double topRuler, double bottomRuler, double start, bool isLeft, bool drawInvisible)
        {
            DrawingGroup res = new DrawingGroup();

            const int size = 5;
            double middle = (bottomRuler + topRuler) / 2;

            Pen pen = Palette.ThumbBorderPen;
            // Invisible marks get no pen, so the zero-width and zero-height rectangles below are
            // not stroked.
            if (drawInvisible)
            {
                pen = null;
            }

            double position = start;
            if (drawInvisible)
            {
                if (isLeft)
                {
                    position -= size + size / 2;
                }
                else
                {
                    position += size / 2 + 2;
                }
            }
            else
            {
                if (isLeft)
                {
                    position += size / 2 + 2;
                }
                else
                {
                    position -= size + size / 2;
                }
            }

            Rect borderBox = new Rect((int)(position + 1) + pixelOffset, (int)(middle - size) + pixelOffset, 2 * size - 2, size);
            if (isLeft)
            {
                // The left edge mark has its bar at the bottom and its stem rising from it; the
                // right edge mark has both at the top, so the two marks face each other across the
                // gap.
                Rect tleft = new Rect(borderBox.Left - 1, 3 + borderBox.Top + 2 * size - 1, size - 1, 00);
                res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, tleft));
                Rect lleft = new Rect(borderBox.Left + size - 2, 3 + borderBox.Top, 00, 2 * size - 2);
                res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, lleft));
            }
            else
            {
                Rect tright = new Rect(borderBox.Left, -2 + borderBox.Top, size - 1, 00);
                res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, tright));
                Rect lright = new Rect(borderBox.Left, -2 + borderBox.Top, 00, 2 * size - 2);
                res.Children.Add(DrawRectangleInDirection(Palette.ThumbFillBrush, pen, lright));
            }

            return res;
        }

        /// <summary>
        /// Draws a column thumb if there is one and records its slot, growing the list as needed. A
        /// null drawing keeps the slot's earlier geometry but still updates tooltip, location and
        /// update action.
        /// </summary>
        private void DrawColumnBorderThumbGeometry(DrawingContext drawingContext, int item, Point origin, DrawingGroup drawing, string tooltip)
        {
            if (drawing != null)
            {
                drawingContext.DrawDrawing(drawing);
            }

            while (ThumbItems[RulerThumbTypes.Columns].Count <= item)
            {
                ThumbItems[RulerThumbTypes.Columns].Add(new ThumbItemData());
            }

            ThumbItems[RulerThumbTypes.Columns][item].type = RulerThumbTypes.Columns;
            ThumbItems[RulerThumbTypes.Columns][item].index = item;
            if (drawing != null)
            {
                ThumbItems[RulerThumbTypes.Columns][item].itemGeometry = new RectangleGeometry(drawing.Bounds);
            }
            ThumbItems[RulerThumbTypes.Columns][item].Tooltip = tooltip;
            ThumbItems[RulerThumbTypes.Columns][item].location = origin;
            ThumbItems[RulerThumbTypes.Columns][item].updateAction = MoveColumnBorder;
        }

        /// <summary>
        /// Returns how far the pending drag in mouseDownDelta pixels overshoots the limit for this
        /// thumb; 0 means the whole drag is allowed. idx is the column and modulo is the role in
        /// its three-thumb group.
        /// </summary>
        private double GetAllowedMove(double delta, int trackingObjectIndex)
        {
            // allows the move of a column border in case there are minimum twips left between the new border and the borders of the columns before and
            // after the element being moved
            double allowedMove = 0;
            int idx = trackingObjectIndex;
            idx /= 3;
            int modulo = trackingObject.index % 3;
            // The minimum column width of 720 model units is converted to pixels so it can be
            // compared with the drag.
            double minWidth = 720;
            minWidth *= Length / ScaleLength;

            // A thumb index past the last column returns -delta, which a nonzero value in a drag
            // rejects.
            if (idx >= ColumnDetails.Count)
            {
                return -delta;
            }

            // Dragging right: the left gap edge is stopped by the gap width, or half of it when
            // all columns share one width; the other thumbs are stopped by the next column's width
            // less the minimum.
            if (mouseDownDelta > 0)
            {
                // column space left thumb (0) or right thumb (1) or the column border thumb(2)
                if (modulo == 1)
                {
                    if (PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                    {
                        double columnSpace = ColumnDetails[idx].ColumnSpace * Length / ScaleLength;
                        // With a 40 px gap, a 50 px drag of the left edge gives an overshoot of
                        // 10; with equal widths the limit is 20, so the overshoot is 30.
                        if (columnSpace / 2 > mouseDownDelta)
                        {
                            return 0;
                        }

                        allowedMove = mouseDownDelta - columnSpace / 2;
                    }
                    else
                    {
                        double columnSpace = ColumnDetails[idx].ColumnSpace * Length / ScaleLength;
                        if (columnSpace > mouseDownDelta)
                        {
                            return 0;
                        }

                        allowedMove = mouseDownDelta - columnSpace;
                    }
                }
                else
                {
                    // In the last column no next column can give up width, so the whole drag is
                    // returned as overshoot.
                    if (ColumnDetails.Count <= idx + 1)
                    {
                        return -mouseDownDelta;
                    }

                    double colW = ColumnDetails[idx + 1].ColumnWidth * Length / ScaleLength;
                    // With a next column of 300 px and a 48 px minimum, a 260 px drag gives 48 +
                    // 260 - 300 = 8 px of overshoot.
                    if (minWidth + mouseDownDelta < colW)
                    {
                        return 0;
                    }

                    allowedMove = minWidth + mouseDownDelta - colW;
                }
            }
            else
            {
                // column space right thumb (0) or left thumb (1) or the column border thumb(2)
                if (modulo == 2)
                {
                    if (PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                    {
                        double columnSpace = ColumnDetails[idx].ColumnSpace * Length / ScaleLength;
                        if (columnSpace / 2 > -mouseDownDelta)
                        {
                            return 0;
                        }

                        allowedMove = mouseDownDelta + columnSpace / 2;
                    }
                    else
                    {
                        double columnSpace = ColumnDetails[idx].ColumnSpace * Length / ScaleLength;
                        if (columnSpace > -mouseDownDelta)
                        {
                            return 0;
                        }

                        allowedMove = mouseDownDelta + columnSpace;
                    }
                }
                else
                {
                    double colWidth = ColumnDetails[idx].ColumnWidth * Length / ScaleLength;

                    if (-mouseDownDelta < colWidth - minWidth)
                    {
                        return 0;
                    }

                    allowedMove = mouseDownDelta + (colWidth - minWidth);
                }
            }

            return allowedMove;
        }

        /// <summary>
        /// Update action for column thumbs. While the mouse is down it accepts a move only if
        /// nothing overshoots; on release it applies the drag, trimmed by the overshoot, to
        /// ColumnDetails in model units and then runs MoveColumnBorderCommand.
        /// </summary>
        private bool MoveColumnBorder(double delta)
        {
            if (!mouseDown)
            {
                // remaining space
                delta = mouseDownDelta;
                double receivedDelta = GetAllowedMove(delta, trackingObject.index);
                // Removing the overshoot stops the committed move at the limit GetAllowedMove
                // found.
                delta -= receivedDelta;

                delta = FlipDeltaIfRightToLeft(delta);

                // calculate column size in user units
                int propChange = (int)((delta / Length) * (ScaleLength + BalloonPaneWidth));
                int columnIndex = trackingObject.index;
                columnIndex /= 3;

                // column space left thumb (0) or right thumb (1) or the column border thumb
                switch (trackingObject.index % 3)
                {
                    // The gap move thumb widens this column and narrows the next one by the same
                    // amount, so the gap slides without changing size; with equal widths it
                    // changes nothing.
                    case 0:
                        if (PageColumnSettings == null || !PageColumnSettings.EqualColumnWidth)
                        {
                            if (ColumnDetails.Count > columnIndex + 1)
                            {
                                ColumnDetails[columnIndex + 1].ColumnWidth -= propChange;
                            }

                            ColumnDetails[columnIndex].ColumnWidth += propChange;
                        }

                        break;
                    // The left gap edge trades width between this column and its gap; with equal
                    // widths the change is spread over all columns by IncreaseColumnSpace.
                    case 1:
                        if (PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                        {
                            IncreaseColumnSpace(-propChange, columnIndex, true);
                        }
                        else
                        {
                            ColumnDetails[columnIndex].ColumnWidth += propChange;
                            ColumnDetails[columnIndex].ColumnSpace -= propChange;
                        }

                        break;
                    // The right gap edge widens the gap and narrows the next column, so the next
                    // column's start moves while its end stays.
                    case 2:
                        if (PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                        {
                            IncreaseColumnSpace(propChange, columnIndex, false);
                        }
                        else
                        {
                            if (ColumnDetails.Count > columnIndex + 1)
                            {
                                ColumnDetails[columnIndex + 1].ColumnWidth -= propChange;
                            }

                            ColumnDetails[columnIndex].ColumnSpace += propChange;
                        }

                        break;
                }

                // update column size in measure unit
                if (MoveColumnBorderCommand != null)
                {
                    // The command runs after ColumnDetails has been changed, with a null
                    // parameter.
                    MoveColumnBorderCommand.Execute(null);
                }

                this.InvalidateVisual();
            }
            else
            {
                // mouseDown is in the move
                if (GetAllowedMove(delta, trackingObject.index) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resizes all columns to one common width and splits the remaining total width evenly
        /// among the gaps, for layouts with equal column widths. Fewer than two columns return
        /// early, which also keeps Count - 1 from being zero below.
        /// </summary>
        private void IncreaseColumnSpace(int value, int selectedColumn, bool left)
        {
            if (ColumnDetails.Count < 2)
            {
                return;
            }

            // calculate the minimum required width
            int width = 0;
            // The total counts every column width and only visible gaps, so hidden gaps neither
            // give nor take width.
            foreach (IPageColumnDetails d in ColumnDetails)
            {
                width += d.ColumnWidth;

                if (d.ColumnSpaceVisible == Visibility.Visible)
                {
                    width += d.ColumnSpace;
                }
            }

            // resize the columns so that the minwidth is respected
            int columnWidth = (selectedColumn + 1 == ColumnDetails.Count ? 0 : (ColumnDetails.Count - 1) / (selectedColumn + 1 - ColumnDetails.Count) * value) + ColumnDetails[0].ColumnWidth;
            int spaceWidth = (width - columnWidth * ColumnDetails.Count) / (ColumnDetails.Count - 1);

            if (left)
            {
                int number = ColumnDetails.Count;
                int diff = selectedColumn + 1;

                // For the left edge the common width changes by (n - 1) * value / (diff - n): with
                // 3 columns, the first selected and value -300, that is -600 / -2 = 300 added to
                // the first column's width.
                columnWidth = (number - 1) * value / (diff - number) + ColumnDetails[0].ColumnWidth;
            }
            else
            {
                int number = ColumnDetails.Count;
                int diff = selectedColumn + 1;

                // For the right edge the common width shrinks by value * (n - 1) / diff: with 3
                // columns, the first selected and value 300, it drops by 600.
                columnWidth = ColumnDetails[0].ColumnWidth - (value * (number - 1) / diff);
            }

            // Gaps take what the columns leave: widths 3300 x 3 out of a total of 10200 with two
            // visible gaps gives (10200 - 9900) / 2 = 150.
            spaceWidth = (width - columnWidth * ColumnDetails.Count) / (ColumnDetails.Count - 1);

            // Integer division truncates both results; the common width is raised to at least 720
            // and a negative gap is set to 0.
            if (columnWidth < 720)
            {
                columnWidth = 720;
                spaceWidth = (width - columnWidth * ColumnDetails.Count) / (ColumnDetails.Count - 1);
            }

            if (spaceWidth < 0)
            {
                spaceWidth = 0;
            }

            // Hidden gaps keep their old value; only visible ones receive the new gap width.
            foreach (IPageColumnDetails d in ColumnDetails)
            {
                d.ColumnWidth = columnWidth;

                if (d.ColumnSpaceVisible == Visibility.Visible)
                {
                    d.ColumnSpace = spaceWidth;
                }
            }
        }

        /// <summary>
        /// Forwards to the generic list callback with TabStop as the element type.
        /// </summary>
        private static void TabStopsListChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            InvalidateOnChangedList<TabStop>(d, args);
        }

        /// <summary>
        /// Sums StartMargin and the width and gap of each column before columnIndex, in model
        /// units: margin 1440, widths 4000 and gaps 500 give 5940 for column 1; Convert.ToInt32
        /// rounds half to even.
        /// </summary>
        private int GetDistanceToColumnTw(int columnIndex)
        {
            double distance = StartMargin;
            for (int i = 0; i < columnIndex; i++)
            {
                distance += ColumnDetails[i].ColumnWidth + ColumnDetails[i].ColumnSpace;
            }

            return Convert.ToInt32(distance);
        }

        /// <summary>
        /// Declared private with the base's name, so calls from this class reach this version: in a
        /// right-to-left page with two or more columns a point is mirrored within the cursor's
        /// column, whose pixel start is PageStart plus its converted distance.
        /// </summary>
        private Point MirrorPointIfRightToLeft(Point point)
        {
            if (HasMoreThanOneColumn && FlipRightToLeft)
            {
                IPageColumnDetails column = ColumnDetails[PageColumnSettings.CurrentCursorPageColumn];
                double columnWidth = TwipsToPixels(column.ColumnWidth);
                double position = PageStart + TwipsToPixels(GetDistanceToColumnTw(PageColumnSettings.CurrentCursorPageColumn));
                return MirrorPoint(point, position, columnWidth);
            }
            return base.MirrorPointIfRightToLeft(point);
        }

        /// <summary>
        /// Swaps left and right only when both right-to-left flags are set; center, decimal and bar
        /// are returned unchanged.
        /// </summary>
        private TabAlignment FlipAlignment(TabAlignment alignment)
        {
            if (FlipRightToLeft && FlipTabStopsInRTL)
            {
                switch (alignment)
                {
                    case TabAlignment.Left:
                        alignment = TabAlignment.Right;
                        break;
                    case TabAlignment.Right:
                        alignment = TabAlignment.Left;
                        break;
                }
            }

            return alignment;
        }

        /// <summary>
        /// These four actions are the updateAction delegates set in InitThumbItems; each passes its
        /// own update to WrapUpdateActionWithNofity with the drag delta.
        /// </summary>
        private bool LeftIndentUpdateAction(double delta)
        {
            return WrapUpdateActionWithNofity(delta, LeftIndentUpdate);
        }

        private bool RightIndentUpdateAction(double delta)
        {
            return WrapUpdateActionWithNofity(delta, RightIndentUpdate);
        }

        private bool FirstLineIndentUpdateAction(double delta)
        {
            return WrapUpdateActionWithNofity(delta, FirstLineIndentUpdate);
        }

        private bool HangingIndentUpdateAction(double delta)
        {
            return WrapUpdateActionWithNofity(delta, HangingIndentUpdate);
        }

        /// <summary>
        /// Moves the left indent, which also moves the first-line marker because FirstLineIndent is
        /// relative to it. The white-space rule matches VerifyMinWhiteSpace;
        /// KeepIndentsInsideWhiteArea also keeps both the left and the first-line position at or
        /// after the start margin.
        /// </summary>
        private bool LeftIndentUpdate(double delta)
        {
            double minWhiteSpace = GetWhiteSpaceLength();
            if (FirstLineIndent >= 0
                && minWhiteSpace <= RightIndent + LeftIndent + FirstLineIndent + delta)
            {
                return false;
            }
            else if (FirstLineIndent < 0
                && minWhiteSpace <= RightIndent + LeftIndent + delta)
            {
                return false;
            }

            if (KeepIndentsInsideWhiteArea)
            {
                if (LeftIndent + delta < 0)
                {
                    return false;
                }

                if (LeftIndent + FirstLineIndent + delta < 0)
                {
                    return false;
                }
            }

            // Neither the first-line nor the left position may reach past the page edge: with
            // StartMargin 1440, LeftIndent 0 and FirstLineIndent -360, a delta of -1000 gives 1360
            // and 1000 and is accepted, while -1200 gives 1560 and is refused.
            if (-(FirstLineIndent + delta + LeftIndent) < StartMargin &&
                -(delta + LeftIndent) < StartMargin)
            {
                LeftIndent += delta;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The right indent is measured inward from the right margin, so a drag to the right
        /// (positive delta) lowers it.
        /// </summary>
        private bool RightIndentUpdate(double delta)
        {
            double minWhiteSpace = GetWhiteSpaceLength();
            if (FirstLineIndent >= 0
                && minWhiteSpace <= RightIndent - delta + LeftIndent + FirstLineIndent)
            {
                return false;
            }
            else if (FirstLineIndent < 0
                && minWhiteSpace <= RightIndent - delta + LeftIndent)
            {
                return false;
            }

            // The right indent may go negative into the end margin but not to or past the page
            // edge: with EndMargin 1440, RightIndent may fall to just above -1440.
            if (-(RightIndent - delta) < EndMargin)
            {
                RightIndent -= delta;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Moves only the first-line marker; the white-space check applies only while the new
        /// first-line offset is zero or positive, since a negative one hangs left of the left
        /// indent.
        /// </summary>
        private bool FirstLineIndentUpdate(double delta)
        {
            double minWhiteSpace = GetWhiteSpaceLength();
            if (FirstLineIndent + delta >= 0
                && minWhiteSpace <= RightIndent + LeftIndent + FirstLineIndent + delta)
            {
                return false;
            }

            if (KeepIndentsInsideWhiteArea && LeftIndent + FirstLineIndent + delta < 0)
            {
                return false;
            }

            // The first line's absolute position LeftIndent + FirstLineIndent + delta must stay
            // inside the page: its negation has to be less than StartMargin.
            if (-(FirstLineIndent + delta + LeftIndent) < StartMargin)
            {
                FirstLineIndent += delta;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Moves the hanging indent by shifting LeftIndent and taking the same amount off
        /// FirstLineIndent, so the first line stays put: LeftIndent 720 and FirstLineIndent 0 with
        /// delta 360 become 1080 and -360, still 720 in absolute terms.
        /// </summary>
        private bool HangingIndentUpdate(double delta)
        {
            double minWhiteSpace = GetWhiteSpaceLength();
            if (FirstLineIndent - delta < 0
                && minWhiteSpace <= RightIndent + LeftIndent + delta)
            {
                return false;
            }
            if (KeepIndentsInsideWhiteArea && LeftIndent + delta < 0)
            {
                return false;
            }

            if (-(LeftIndent + delta) < StartMargin)
            {
                LeftIndent += delta;
                FirstLineIndent -= delta;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
