/*
 * Draws a horizontal ruler on the PixelRuler base and turns mouse gestures on it into paragraph
 * indent, tab stop and page column edits. OnRender rebuilds the scale, the indent thumbs, the tab
 * stop markers and either table border thumbs or column gap thumbs on every pass. It writes their
 * hit geometry and positions into the ThumbItems groups, which the mouse handlers and update
 * delegates read back. Indent thumbs change FirstLineIndent, LeftIndent and RightIndent through
 * delegates installed in InitThumbItems; column drags rewrite ColumnDetails entries and then run
 * MoveColumnBorderCommand; tab presses and drags go through AddNewTabCommand and TabCommand.
 * Property change callbacks invalidate the visual, and right-to-left layout is handled by
 * mirroring points, rectangles, drag deltas and tab alignments.
 */
namespace WordApp
{
    using QuareFen.Drawing;
    using quarefen.wordbe;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using TabInteraction;

    /// <summary>
    /// Horizontal pixel ruler.
    /// </summary>
    public class HorizontalPixelRuler : PixelRuler
    {
        /// <summary>
        /// Index of the ThumbItems group that holds column gap thumbs. OnRender stores them three
        /// per drawn gap, in the order border, left space, right space, and MoveColumnBorder and
        /// GetAllowedMove read the column as index / 3 and the role as index % 3.
        /// </summary>
        public readonly int ColumnThumbs = 2;
        /// <summary>
        /// Index of the ThumbItems group that holds tab stop thumbs. It is also written into each
        /// tab entry's type and compared by CanInteractWithControl, and InitThumbItems pads the
        /// outer list until this index exists.
        /// </summary>
        public readonly int TabThumbs = 3;

        #region Dependency Properties

        /// <summary>
        /// Additional indentation value for first line of paragraph.
        /// </summary>
        public static readonly DependencyProperty FirstLineIndentProperty =
            DependencyProperty.Register(
                "FirstLineIndent",
                typeof(double),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(0.0, InvalidateOnChanged));

        /// <summary>
        /// Gets or sets additional indent value for first line of paragraph.
        /// </summary>
        public double FirstLineIndent
        {
            // The value is relative to LeftIndent: OnRender and GetIndentValuesInLocalUnits place
            // the first-line thumb at LeftIndent + FirstLineIndent. A negative value therefore
            // puts the first line left of the other lines, the hanging case that several checks
            // treat differently.
            get
            {
                return (double)GetValue(FirstLineIndentProperty);
            }

            set
            {
                SetValue(FirstLineIndentProperty, value);
            }
        }

        /// <summary>
        /// Additional indentation value for the left side of paragraph.
        /// </summary>
        public static readonly DependencyProperty LeftIndentProperty =
            DependencyProperty.Register(
                "LeftIndent",
                typeof(double),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(0.0, InvalidateOnChanged));

        /// <summary>
        /// Gets or sets additional indent value for the left side of paragraph.
        /// </summary>
        public double LeftIndent
        {
            // LeftIndent positions both the hanging thumb and the small rectangle below it.
            // Dragging the rectangle changes only this value, so the first line moves along, while
            // the hanging thumb also subtracts the same delta from FirstLineIndent.
            get
            {
                return (double)GetValue(LeftIndentProperty);
            }

            set
            {
                SetValue(LeftIndentProperty, value);
            }
        }

        /// <summary>
        /// Additional indent value for the right side of paragraph.
        /// </summary>
        public static readonly DependencyProperty RightIndentProperty =
            DependencyProperty.Register(
                "RightIndent",
                typeof(double),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(0.0, InvalidateOnChanged));

        /// <summary>
        /// Gets or sets additional indent value for the right side of paragraph.
        /// </summary>
        public double RightIndent
        {
            // RightIndent is measured inward from the end of the text area. OnRender subtracts it
            // from the right edge, so the right indent delegate subtracts the drag delta and a
            // rightward drag makes it smaller.
            get
            {
                return (double)GetValue(RightIndentProperty);
            }

            set
            {
                SetValue(RightIndentProperty, value);
            }
        }

        /// <summary>
        /// Command which will change the paragraph details, so the indent could be updated.
        /// </summary>
        public static readonly DependencyProperty ParagraphPropertiesApplyCommandProperty =
            DependencyProperty.Register(
                "ParagraphPropertiesApplyCommand",
                typeof(ICommand),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command which will change the paragraph details, so the indent could be updated.
        /// </summary>
        public ICommand ParagraphPropertiesApplyCommand
        {
            // Executed with a null argument by NotifyUpdateParagraphProperties when a tracked
            // paragraph thumb is released; while it is null that notification does nothing.
            get
            {
                return (ICommand)GetValue(ParagraphPropertiesApplyCommandProperty);
            }

            set
            {
                SetValue(ParagraphPropertiesApplyCommandProperty, value);
            }
        }

        /// <summary>
        /// The details about page columns.
        /// </summary>
        public static readonly DependencyProperty ColumnDetailsProperty =
            DependencyProperty.Register(
                "ColumnDetails",
                typeof(System.ComponentModel.BindingList<IPageColumnDetails>),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(null, InvalidateOnChangedList<IPageColumnDetails>));

        /// <summary>
        /// Gets or sets the details about page columns.
        /// </summary>
        public BindingList<IPageColumnDetails> ColumnDetails
        {
            // Entries are read in list order as the columns from left to right and summed for
            // offsets by the rendering, hit testing and drag code. Replacing the list redraws only
            // when InvalidateOnChangedList finds a difference; entries edited in place are
            // followed by an explicit InvalidateVisual in MoveColumnBorder.
            get
            {
                return (BindingList<IPageColumnDetails>)GetValue(ColumnDetailsProperty);
            }

            set
            {
                SetValue(ColumnDetailsProperty, value);
            }
        }

        /// <summary>
        /// Command which will change the column details, so the columns could be updated.
        /// </summary>
        public static readonly DependencyProperty MoveColumnBorderCommandProperty =
            DependencyProperty.Register(
                "MoveColumnBorderCommand",
                typeof(ICommand),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command which will change the column details, so the columns could be updated.
        /// </summary>
        public ICommand MoveColumnBorderCommand
        {
            // Executed with a null argument by MoveColumnBorder after it has written the new
            // widths and spaces into the ColumnDetails entries.
            get
            {
                return (ICommand)GetValue(MoveColumnBorderCommandProperty);
            }

            set
            {
                SetValue(MoveColumnBorderCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the properties for page column purposes.
        /// </summary>
        public static readonly DependencyProperty PageColumnSettingsProperty =
            DependencyProperty.Register(
                "PageColumnSettings",
                typeof(IPageColumnSettings),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(null, InvalidateOnChanged));

        /// <summary>
        /// Gets or sets the properties for page column purposes.
        /// </summary>
        public IPageColumnSettings PageColumnSettings
        {
            // CurrentCursorPageColumn picks the column whose start acts as the zero of the scale
            // and of the indent thumbs, and which limits where a press can add a tab.
            // EqualColumnWidth switches column drags from resizing single columns to resizing all
            // of them through IncreaseColumnSpace.
            get
            {
                return (IPageColumnSettings)GetValue(PageColumnSettingsProperty);
            }

            set
            {
                SetValue(PageColumnSettingsProperty, value);
            }
        }

        /// <summary>
        /// The tab stops list that will be drawn on the ruler.
        /// </summary>
        public static readonly DependencyProperty TabStopsListProperty =
            DependencyProperty.Register(
                "TabStopsList",
                typeof(BindingList<WordApp.Dialogs.TabStop>),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(null, TabStopsListChanged));

        /// <summary>
        /// Gets or sets the tab stops list that will be drawn on the ruler.
        /// </summary>
        public BindingList<WordApp.Dialogs.TabStop> TabStopsList
        {
            // Tab stops are drawn in list order and their thumbs are numbered the same way, so a
            // tracked tab thumb's index is also its index in this list. The change callback also
            // trims stale tab thumbs.
            get
            {
                return (BindingList<WordApp.Dialogs.TabStop>)GetValue(TabStopsListProperty);
            }

            set
            {
                SetValue(TabStopsListProperty, value);
            }
        }

        /// <summary>
        /// Contains the tab alignment type.
        /// </summary>
        public static readonly DependencyProperty SelectedAlignmentProperty =
            DependencyProperty.Register(
                "TabAlignment",
                typeof(TabElementAlignment),
                typeof(HorizontalPixelRuler),
                new PropertyMetadata(TabElementAlignment.JC_LEFT));

        /// <summary>
        /// Gets or sets the tab alignment type.
        /// </summary>
        public TabElementAlignment TabAlignment
        {
            // Registered under the name TabAlignment with plain PropertyMetadata, so setting it
            // does not trigger a redraw. It is read only when a mouse press adds a new tab stop,
            // after FlipAlignment swaps left and right in right-to-left layout.
            get
            {
                return (TabElementAlignment)GetValue(SelectedAlignmentProperty);
            }

            set
            {
                SetValue(SelectedAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Command which will change the selected tab option from check box.
        /// </summary>
        public static readonly DependencyProperty TabCommandProperty =
            DependencyProperty.Register(
                "TabCommand",
                typeof(ICommand),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command which will change the selected tab option from check box.
        /// </summary>
        public ICommand TabCommand
        {
            // Executed when a dragged tab thumb is released. When the thumb was flagged for
            // deletion it gets DeleteTabStop set and TabStopIndex -1; otherwise it gets the tab
            // index and the drag distance in scale units.
            get
            {
                return (ICommand)GetValue(TabCommandProperty);
            }

            set
            {
                SetValue(TabCommandProperty, value);
            }
        }

        /// <summary>
        /// Command which will add a new tab stop when double clicking on a free place in the ruler.
        /// </summary>
        public static readonly DependencyProperty AddNewTabCommandProperty =
            DependencyProperty.Register(
                "AddNewTabCommand",
                typeof(ICommand),
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command which will add a new tab stop when double clicking on a free place in the ruler.
        /// </summary>
        public ICommand AddNewTabCommand
        {
            // Executed from the mouse press handler with a TabStopsCommandArg; while it is null,
            // presses on the ruler add nothing.
            get
            {
                return (ICommand)GetValue(AddNewTabCommandProperty);
            }

            set
            {
                SetValue(AddNewTabCommandProperty, value);
            }
        }

        /// <summary>
        /// Defaults to true and has no change callback, so a new value only shows at the next
        /// render. It gates tab adding, interaction with tab and drag thumbs, and whether OnRender
        /// draws the indent thumbs and tab markers at all.
        /// </summary>
        public static readonly DependencyProperty ShouldShowParagraphControlsProperty =
            DependencyProperty.Register(
                "ShouldShowParagraphControls",
                typeof(bool),
                typeof(HorizontalPixelRuler),
                new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether paragraph and section controls should be hidden.
        /// </summary>
        public bool ShouldShowParagraphControls
        {
            get { return (bool)GetValue(ShouldShowParagraphControlsProperty); }
            set { SetValue(ShouldShowParagraphControlsProperty, value); }
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether tab stops controls can be shown.
        /// </summary>
        private bool AllowAddingTabStops => ShouldShowParagraphControls;

        /// <summary>
        /// Tab thumbs are usable exactly when paragraph controls are shown.
        /// </summary>
        public bool CanInteractWithTabControls => ShouldShowParagraphControls;

        /// <summary>
        /// Overrides the base gate for drag thumbs, the group that holds the indent thumbs, with
        /// the same paragraph controls flag.
        /// </summary>
        public override bool CanInteractWithDragControls => ShouldShowParagraphControls;

        /// <summary>
        /// Only the tab thumb group gets an extra check here; every other group type falls through
        /// to the base decision.
        /// </summary>
        protected override bool CanInteractWithControl(int controlType)
        {
            if (controlType == TabThumbs)
            {
                return CanInteractWithTabControls;
            }
            return base.CanInteractWithControl(controlType);
        }

        /// <summary>
        /// Gets a value indicating whether paragraph has any columns.
        /// </summary>
        private bool HasColumns
        {
            // True for a single column as well. That is enough for the tab placement limits and
            // the column hit test, while column thumbs and column arrow stops need
            // HasMoreThanOneColumn.
            get
            {
                return ColumnDetails != null &&
                    ColumnDetails.Count > 0;
            }
        }

        // True if ColumnDetails lot of a column count greater than 1
        private bool HasMoreThanOneColumn
        {
            get
            {
                // A single-column layout draws no column gap thumbs and keeps the default scale
                // zero, because every multi-column path checks this property first.
                return HasColumns &&
                    (ColumnDetails.Count > 1);
            }
        }

        static HorizontalPixelRuler()
        {
            // The default Height is set to 32 for this type only. The mouse press handler splits
            // the ruler at Height / 2, so a different height moves the line below which presses
            // add tab stops.
            HeightProperty.OverrideMetadata(
                typeof(HorizontalPixelRuler),
                new FrameworkPropertyMetadata((double)32));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalPixelRuler"/> class.
        /// </summary>
        public HorizontalPixelRuler()
        {
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The base handler runs first, so any mouseDown or trackingObject state it sets is
            // already visible to the guard in the handler below.
            base.OnMouseDown(e);
            HorizontalPixelRuler_MouseDown(e.Source, e);
        }

        // Handle the left mouse button event
        private void HorizontalPixelRuler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press only adds a tab stop when no button is held, no thumb is being tracked, a
            // command exists, paragraph controls are shown and AltMode is off; otherwise this
            // handler does nothing more.
            if (mouseDown || trackingObject != null || AddNewTabCommand == null || !AllowAddingTabStops || AltMode)
            {
                return;
            }

            // Only presses below half of Height add a tab. The X distance from the location of the
            // fifth drag thumb entry is scaled from pixels to scale units by ScaleLength / Length:
            // a press 96 px right of that thumb on a ruler with Length 960 and ScaleLength 12240
            // gives 1224. That value and the selected alignment are then flipped for right-to-left
            // layout before going into the command argument.
            Point? position = GetPosition(e, (IInputElement)sender);
            if (position == null)
            {
                return;
            }

            // Don't add new taybstop when click on paragraph markers
            if (position.Value.Y > (Height / 2))
            {
                // Compute the delta position passed to the command
                double pos = (position.Value.X - _thumbItems[DragThumbs][4].location.X) * ScaleLength / Length;

                // Compose the add tab stop commant argument
                DocProperties.TabStopsCommandArg commandArg = new DocProperties.TabStopsCommandArg()
                {
                    ApplyToDocument = true,
                    TabAlignment = FlipAlignment(TabAlignment),
                    DeltaPos = FlipDeltaIfRightToLeft(pos),
                };

                // If is inside a column
                if (PageColumnSettings != null && HasColumns)
                {
                    // Compute the delta position based on selected column
                    int selSection = PageColumnSettings.CurrentCursorPageColumn;
                    // For any column after the first, the starts of earlier columns are subtracted
                    // so that DeltaPos becomes relative to the selected column. With two columns
                    // of width 4000 and space 500 and selSection 1, the loop adds 4500 for column
                    // 0 and then, at column 1, subtracts it, turning a DeltaPos of 5000 into 500.
                    if (selSection > 0)
                    {
                        double sum = 0;
                        int i = 0;
                        foreach (IPageColumnDetails columnDetail in ColumnDetails)
                        {
                            // The post-increment compares i before it advances, so at the selected
                            // column sum already holds the widths and spaces of exactly the
                            // columns before it.
                            if (selSection == i++)
                            {
                                commandArg.DeltaPos -= sum;
                            }

                            sum += columnDetail.ColumnWidth + columnDetail.ColumnSpace;
                        }
                    }

                    // Tab stop can be added only in the current column
                    if (selSection >= 0 && selSection < ColumnDetails.Count)
                    {
                        // A position outside 0 to the selected column's ColumnWidth lies in a gap
                        // or another column, so no tab is added. When CurrentCursorPageColumn is
                        // outside the list, this check is skipped.
                        if (commandArg.DeltaPos < 0 || commandArg.DeltaPos > ColumnDetails[selSection].ColumnWidth)
                        {
                            return;
                        }
                    }
                }

                // Also reached when there are no columns or no column settings; in that case
                // DeltaPos stays relative to the fifth drag thumb entry.
                AddNewTabCommand.Execute(commandArg);
            }
        }

        /// <inheritdoc />
        public override void NotifyUpdateProperties()
        {
            // Releases with nothing tracked, or on a thumb that IsSectionItem reports as a section
            // item, go to the base notification. Any other tracked thumb runs
            // ParagraphPropertiesApplyCommand instead.
            if (trackingObject == null || trackingObject.IsSectionItem())
            {
                base.NotifyUpdateProperties();
                return;
            }

            NotifyUpdateParagraphProperties();
        }

        private void NotifyUpdateParagraphProperties()
        {
            ParagraphPropertiesApplyCommand?.Execute(null);
        }

        // Handle double click on column and tab thumbs
        protected override void MouseDblClick(object sender, MouseButtonEventArgs e)
        {
            Point position = GetPosition(e, sender as IInputElement);

            // Transform the point into horizontal pixel ruler coordinate system
            position = new Point(position.X, position.Y);

            // OnRender stores column thumbs three per drawn gap, and entries 3i+1 and 3i+2 are the
            // left-space and right-space thumbs. A double click between their centres therefore
            // lands in a column gap and opens the column dialog.
            var columnThumbs = ThumbItems[ColumnThumbs];

            if (HasColumns)
            {
                for (int i = 0; i < columnThumbs.Count / 3; i++)
                {
                    var currentItem = columnThumbs[i * 3 + 1];
                    var nextItem = columnThumbs[i * 3 + 2];

                    if (currentItem.location.X <= position.X && position.X <= nextItem.location.X)
                    {
                        // The event is marked handled and the method returns, so the tab and base
                        // double-click handling are skipped.
                        WordCommands.ColumnEditDialog.Execute(null, null);
                        e.Handled = true;
                        return;
                    }
                }
            }

            // Tab thumbs are hit-tested against the bounds rectangle stored by
            // DrawTabThumbGeometry. A hit opens the tab stops dialog modally on the current
            // paragraph properties; when there are none, the loop continues and base handling runs
            // afterwards.
            foreach (ThumbItemData tabThumb in ThumbItems[TabThumbs])
            {
                if (tabThumb.itemGeometry.FillContains(position))
                {
                    WordApp.Dialogs.TabStopsDialog dialog = new WordApp.Dialogs.TabStopsDialog();
                    dialog.DataContext = App.GetWordDocument()?.ActiveEditingViewModel?.CurrentParagraphProperties;
                    if (dialog.DataContext != null)
                    {
                        // When the dialog closes, focus returns to the MainWindow of
                        // MiraLor.EldaNix.Current.
                        dialog.Closing += (s, args) => (MiraLor.EldaNix.Current as MiraLor.EldaNix).MainWindow.Focus();
                        dialog.ShowDialog();
                        return;
                    }
                }
            }

            // Reached when the click hit neither a column gap nor a tab thumb with paragraph data.
            base.MouseDblClick(sender, e);
        }

        // Determined the minimal white space
        protected override bool VerifyMinWhiteSpace(ThumbItem movingObject, double delta)
        {
            // Returns false when the delta would leave no white space between the indents, or
            // would push the end margin past the right indent. With whiteSpace 9000, RightIndent
            // 500, LeftIndent 1000 and FirstLineIndent 200, any delta of 7300 or more is refused;
            // with a negative FirstLineIndent, only the left and right indents count. The third
            // check applies only to the end margin and right indent thumbs, which must keep
            // EndMargin + RightIndent + delta at zero or above.
            double whiteSpace = GetWhiteSpaceLength();
            if (FirstLineIndent >= 0 && whiteSpace <= RightIndent + this.LeftIndent + this.FirstLineIndent + delta)
            {
                return false;
            }

            if (FirstLineIndent < 0 && whiteSpace <= RightIndent + this.LeftIndent + delta)
            {
                return false;
            }

            if ((movingObject == ThumbItem.EndMargin || movingObject == ThumbItem.RightIndentThumb) &&
                EndMargin + RightIndent + delta < 0)
            {
                return false;
            }

            return true;
        }

        // Compute the paragraph index (FirstLineIndentThumb) and first column index. Verify on each text box row.
        protected override void InitThumbItems()
        {
            // Init the base class
            base.InitThumbItems();

            // Init the ThumbItems
            if (_thumbItems == null)
            {
                // The outer list is created here only when the base left it null. Its first inner
                // list gets capacity for one entry per ThumbItem name; capacity reserves room but
                // adds no entries.
                _thumbItems = new List<List<ThumbItemData>>(TabThumbs);
                _thumbItems.Add(new List<ThumbItemData>(Enum.GetNames(typeof(ThumbItem)).Length));
            }

            // Pads the outer list so every group index up to TabThumbs exists, four lists with the
            // current constants. The new inner lists start empty and are filled as OnRender draws
            // column and tab thumbs. The tooltip and delegate assignments below index the drag
            // group by ThumbItem, so entries for those items must already exist here.
            while (_thumbItems.Count < TabThumbs + 1)
            {
                _thumbItems.Add(new List<ThumbItemData>());
            }

            // Set tooltips
            _thumbItems[DragThumbs][(int)ThumbItem.FirstLineIndentThumb].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_FirstLineIndent");
            // UpdateThumbTooltip later overwrites the left and right indent texts set here,
            // swapping them in right-to-left layout.
            _thumbItems[DragThumbs][(int)ThumbItem.HangingIndentThumb].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_HangingIndent");
            _thumbItems[DragThumbs][(int)ThumbItem.LeftIndentThumb].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_LeftIndent");
            _thumbItems[DragThumbs][(int)ThumbItem.RightIndentThumb].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_RightIndent");

            // Each updateAction gets a drag delta and returns false to refuse it, leaving the
            // value unchanged. For the first line, a non-negative result must leave white space,
            // and the line may not reach past the start margin. With StartMargin 1440, LeftIndent
            // 0 and FirstLineIndent -1000, a delta of -440 makes -(FirstLineIndent + delta +
            // LeftIndent) equal 1440, so it is refused.
            _thumbItems[DragThumbs][(int)ThumbItem.FirstLineIndentThumb].updateAction = delta => // MoveFirstLineIndentThumb
            {
                double whiteSpace = GetWhiteSpaceLength();
                // The white-space test uses the resulting first-line value, so a move that leaves
                // FirstLineIndent negative is judged only by the margin check below.
                if (this.FirstLineIndent + delta >= 0 && whiteSpace <= RightIndent + this.LeftIndent + this.FirstLineIndent + delta)
                {
                    return false;
                }

                if (-(FirstLineIndent + delta + LeftIndent) >= StartMargin)
                {
                    return false;
                }

                this.FirstLineIndent += delta;
                return true;
            };

            // Moving the left indent keeps FirstLineIndent, so the first line moves with it. The
            // white-space test matches VerifyMinWhiteSpace, and both the first-line edge and the
            // left edge must stay inside the start margin. With StartMargin 1440, LeftIndent 0 and
            // FirstLineIndent 200, a delta of -1440 is refused by the second term, although the
            // first line would still sit at -1240.
            _thumbItems[DragThumbs][(int)ThumbItem.LeftIndentThumb].updateAction = delta => // MoveLeftIndentThumb
            {
                double whiteSpace = GetWhiteSpaceLength();
                if (FirstLineIndent >= 0 && whiteSpace <= RightIndent + this.LeftIndent + this.FirstLineIndent + delta)
                {
                    return false;
                }

                if (FirstLineIndent < 0 && whiteSpace <= RightIndent + this.LeftIndent + delta)
                {
                    return false;
                }

                if (-(FirstLineIndent + delta + LeftIndent) >= StartMargin || -(delta + LeftIndent) >= StartMargin)
                {
                    return false;
                }

                this.LeftIndent += delta;
                return true;
            };

            // The right indent grows inward, so the delta is subtracted. The right edge may not
            // pass the page end: with EndMargin 1440 and RightIndent 0, a delta of 1440 makes
            // -(RightIndent - delta) equal 1440 and is refused, while 1439 passes this check.
            _thumbItems[DragThumbs][(int)ThumbItem.RightIndentThumb].updateAction = delta => // MoveRightIndentThumb
            {
                double whiteSpace = GetWhiteSpaceLength();
                if (FirstLineIndent >= 0 && whiteSpace <= RightIndent - delta + this.LeftIndent + this.FirstLineIndent)
                {
                    return false;
                }

                if (FirstLineIndent < 0 && whiteSpace <= RightIndent - delta + this.LeftIndent)
                {
                    return false;
                }

                if (-(RightIndent - delta) >= EndMargin)
                {
                    return false;
                }

                this.RightIndent -= delta;
                return true;
            };

            // The hanging thumb moves the lines after the first and leaves the first line in
            // place: LeftIndent rises by delta and FirstLineIndent falls by the same amount.
            // LeftIndent 720 and FirstLineIndent 0 with delta 360 become 1080 and -360, and the
            // first line stays at 720. White space is checked only when the resulting
            // FirstLineIndent is negative.
            _thumbItems[DragThumbs][(int)ThumbItem.HangingIndentThumb].updateAction = delta => // MoveLeftIndentWithFirstLineIndent
            {
                double whiteSpace = GetWhiteSpaceLength();
                if (FirstLineIndent - delta < 0 && whiteSpace <= RightIndent + this.LeftIndent + delta)
                {
                    return false;
                }

                // The left edge may not reach past the start margin, the same limit the left
                // indent thumb applies.
                if (-(LeftIndent + delta) >= StartMargin)
                {
                    return false;
                }

                this.LeftIndent += delta;
                FirstLineIndent -= delta;
                return true;
            };
        }

        /// <summary>
        /// In right-to-left layout the two indent tooltips are exchanged after the base update, so
        /// each names the side on which its thumb is drawn after mirroring.
        /// </summary>
        protected override void UpdateThumbTooltip()
        {
            base.UpdateThumbTooltip();

            if (FlipRightToLeft)
            {
                _thumbItems[DragThumbs][(int)ThumbItem.LeftIndentThumb].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_RightIndent");
                _thumbItems[DragThumbs][(int)ThumbItem.RightIndentThumb].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_LeftIndent");
            }
            else
            {
                _thumbItems[DragThumbs][(int)ThumbItem.LeftIndentThumb].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_LeftIndent");
                _thumbItems[DragThumbs][(int)ThumbItem.RightIndentThumb].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_RightIndent");
            }
        }

        /// <summary>
        /// Paints the ruler and rebuilds the thumb data in one pass: base scale, then table or
        /// column thumbs, then indent thumbs and tab markers. All of this happens inside a clip
        /// that the finally block pops.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // if rendering is not possible due to invalid data then skip it
            // ScaleLength is 0 if the form is not initialized
            if (this.ScaleLength <= 0 || this.Length <= 0)
            {
                // Nothing is drawn, not even the base scale, until ScaleLength and Length are
                // positive, because both act as divisors when converting between scale units and
                // pixels.
                return;
            }

            // Convert internal units to user units
            double scaleLengthUserUnits = ScaleLength;
            double scaleZeroPositionUserUnits = ScaleZeroPosition;
            if (FlipRightToLeft)
            {
                scaleZeroPositionUserUnits = StartMargin;
            }

            double startMarginUserUnits = StartMargin;
            double endMarginUserUnits = EndMargin;

            // All indent vales will be in local pixels
            double firstLineIndentUserUnits = LeftIndent + FirstLineIndent;
            double leftIndentUserUnits = LeftIndent;
            double rightIndentUserUnits = RightIndent;

            // The out parameters replace the values set above, so the drawing below works with
            // values in local units.
            this.GetPropertyValuesInLocalUnits(
                0,
                out scaleLengthUserUnits,
                out scaleZeroPositionUserUnits,
                out startMarginUserUnits,
                out endMarginUserUnits);

            // The first-line value comes back as the absolute position LeftIndent +
            // FirstLineIndent, converted through ValueConverter when one is set.
            this.GetIndentValuesInLocalUnits(
                out firstLineIndentUserUnits,
                out leftIndentUserUnits,
                out rightIndentUserUnits);

            // render monitor rectangle
            // render scale marks
            base.OnRender(drawingContext);

            // The clip pushed here is popped in the finally block, so it leaves the drawing
            // context even if drawing throws.
            PushClipSelf(drawingContext);

            try
            {
                double length = GetMarkMaxLength();
                double pl = GetPageLength();
                // p is pixels per local scale unit: a page 816 px long over 8.5 units gives 96.
                // Every margin, indent and tab position below is multiplied by it.
                double p = pl / scaleLengthUserUnits;

                // Offset to the zero in page units
                double lengthOffset = -ScrollOffset + PageStart;

                double realRightMargin, realLeftMargin, topRuler, bottomRuler;
                int beginningNumber;
                double RealBeginningNumberMark, BeginningNumberMark;

                // In right-to-left layout the offset runs the other way and is shifted by the
                // balloon pane width. monitorRatio converts that width to pixels and is the
                // inverse of the factor MoveTabStop uses for drags.
                if (FlipRightToLeft)
                {
                    var monitorRatio = Length / (ScaleLength + BalloonPaneWidth);

                    // If it is a right to left document we need to flip it (basically FlipRightToLeft affects only rendering
                    // layer of this class. Our public interfaces (such as Length and LengthOffset) must stay intact
                    // so that other classes do not have to know if we are flipping or not. It is just for human
                    // readibility.
                    lengthOffset = ScrollOffset + PageStart + BalloonPaneWidth * monitorRatio;
                }

                // Begin of the text box
                realLeftMargin = startMarginUserUnits * p;

                // End of the text box
                realRightMargin = pl - (endMarginUserUnits * p);

                // Top ruler arrow length
                topRuler = 4;

                // Bottom ruler arrow length
                bottomRuler = length - 10;

                // Begin drawing the scale marks of the ruler
                beginningNumber = (int)System.Math.Round(startMarginUserUnits / SmallStep, 0);
                // beginningNumber rounds the start margin to whole SmallStep steps and
                // RealBeginningNumberMark keeps the remainder, so BeginningNumberMark ends up at
                // lengthOffset + startMarginUserUnits * p. With a start margin of 1.3 and
                // SmallStep 0.25, beginningNumber is 5, the remainder is 0.05, and the mark lands
                // 1.3 * p past the offset.
                RealBeginningNumberMark = startMarginUserUnits - beginningNumber * SmallStep;
                BeginningNumberMark = lengthOffset + ((0 + beginningNumber * SmallStep) + RealBeginningNumberMark) * p;

                // A known text box rectangle overrides the margin-based positions: its left edge
                // becomes the mark the indents start from, and its right edge becomes the right
                // margin. In right-to-left layout both edges are mirrored as Length minus the edge
                // plus twice PageStart.
                if (TextBoxRectangle != null)
                {
                    if (FlipRightToLeft)
                    {
                        realRightMargin = Length -
                            TextBoxRectangle.Value.Left +
                            2 * PageStart;
                        lengthOffset = ScrollOffset;

                        BeginningNumberMark = Length -
                            TextBoxRectangle.Value.Right +
                            2 * PageStart +
                            lengthOffset;
                    }
                    else
                    {
                        realRightMargin = TextBoxRectangle.Value.Right;
                        lengthOffset = -ScrollOffset;

                        BeginningNumberMark = TextBoxRectangle.Value.Left + lengthOffset;
                    }
                }

                // To have indexes in ThumbItems for the table borders
                int index = 0;

                // Is it a table
                if (HasTable)
                {
                    // Table borders are handled in two passes: first the margin areas beside every
                    // border are cleared, then the border thumbs are drawn over them. Left and Top
                    // borders clear the MarginAfter span that starts at the border. Other borders
                    // clear the MarginAfter span after them and the MarginBefore span that ends at
                    // them.
                    bool isEndSection = true;
                    foreach (var boxBorder in CellBoxesList)
                    {
                        double borderPosition = boxBorder.Position;
                        if (boxBorder.border == RulerBorder.Left || boxBorder.border == RulerBorder.Top)
                        {
                            // For Left type border we delete the margin before the border
                            DrawingGroup g = ClearTableBorderMargin(true, lengthOffset, topRuler, bottomRuler, pl, scaleLengthUserUnits, borderPosition, boxBorder.MarginAfter);

                            if (g != null)
                            {
                                drawingContext.DrawDrawing(g);
                            }
                        }
                        else
                        {
                            // For Right type border we delete the margin after the border
                            DrawingGroup g = ClearTableBorderMargin(isEndSection, lengthOffset, topRuler, bottomRuler, pl, scaleLengthUserUnits, borderPosition, boxBorder.MarginAfter);

                            if (g != null)
                            {
                                drawingContext.DrawDrawing(g);
                            }

                            // Also for Right type border we delete the margin before the border but only the for the next section
                            g = ClearTableBorderMargin(isEndSection, lengthOffset, topRuler, bottomRuler, pl, scaleLengthUserUnits, borderPosition - boxBorder.MarginBefore, boxBorder.MarginBefore);

                            if (g != null)
                            {
                                drawingContext.DrawDrawing(g);
                            }
                        }
                    }

                    // Each drawn border thumb takes the next TableThumbs index and keeps its
                    // border as tag, so table thumb indexes count drawn borders in CellBoxesList
                    // order. isEndSection is true for Left and Top borders.
                    foreach (var boxBorder in CellBoxesList)
                    {
                        double borderPosition = boxBorder.Position;
                        isEndSection = boxBorder.border == RulerBorder.Left || boxBorder.border == RulerBorder.Top;

                        DrawingGroup g = DrawTableBorderThumb(isEndSection, lengthOffset, topRuler, bottomRuler, pl, scaleLengthUserUnits, borderPosition);

                        if (g != null)
                        {
                            Point origin = new Point(g.Bounds.Left + (g.Bounds.Width / 2), g.Bounds.Top + (g.Bounds.Height / 2));
                            DrawTableBorderThumbGeometry(drawingContext, index, origin, g);
                            ThumbItems[TableThumbs][index].tag = boxBorder;

                            index++;
                        }
                    }
                }
                else if (HasMoreThanOneColumn)
                {
                    // position walks across the columns in pixels, starting at the mark and
                    // converting each width and space by Length / ScaleLength. With Length 816 and
                    // ScaleLength 12240, a 4320-wide column gives 288 px and a 720 space gives 48
                    // px, so the second column starts 336 px after the first.
                    double position = BeginningNumberMark;
                    int i = 0;
                    foreach (IPageColumnDetails columnDetail in ColumnDetails)
                    {
                        double thumbPosition = columnDetail.ColumnWidth * Length / ScaleLength;
                        double offset = columnDetail.ColumnSpace * Length / ScaleLength;

                        // For the column holding the cursor, the mark and the right margin are
                        // reset to that column, which makes the indent thumbs and tab stops drawn
                        // later relative to it. lengthOffset is taken off here because the right
                        // indent code adds it back.
                        if (PageColumnSettings.CurrentCursorPageColumn == i)
                        {
                            BeginningNumberMark = position;
                            realRightMargin = position + thumbPosition - lengthOffset;
                        }

                        // Only gaps marked SpaceOnly get the dark gap rectangle and the three
                        // thumbs. Other columns just advance position, which still includes their
                        // space.
                        if (columnDetail.ColumnSpaceVisible == ColumnSpaceVisible.SpaceOnly)
                        {
                            double drawOffset = offset;
                            if (drawOffset < 2)
                            {
                                // Don't draw brush smaller than 2
                                drawOffset = 2;
                            }

                            // The gap rectangle starts at the rounded column end and its width is
                            // floored, so a 1.5 px space is widened to 2 and drawn 2 px wide.
                            Rect columnSpaceRectangle = new Rect(
                                Math.Round(position + thumbPosition) + PixelRuler.pixelOffset,
                                topRuler + PixelRuler.pixelOffset,
                                Math.Floor(drawOffset),
                                bottomRuler - topRuler);
                            DrawRectangleInDirection(
                                drawingContext,
                                PixelRuler.brushDarkFill,
                                PixelRuler.BorderPen,
                                columnSpaceRectangle);

                            // Gaps of 2 px or less get width thumbs with no border pen, placed
                            // outside the gap by DrawColumnWidthThumb.
                            bool drawInvisibleColumnSpaceThumbs = false;
                            if (offset <= 2)
                            {
                                drawInvisibleColumnSpaceThumbs = true;
                            }

                            // The border thumb is centred in the gap.
                            double thumbStart = position + thumbPosition + (offset / 2);
                            DrawingGroup g = DrawColumnBorderThumb(topRuler, bottomRuler, thumbStart);
                            if (g != null)
                            {
                                var origin = new Point(g.Bounds.Left + (g.Bounds.Width / 2), g.Bounds.Top + (g.Bounds.Height / 2));

                                // When the gap is under 32 px or the columns have equal width, the
                                // drawing is dropped. The border thumb is then neither shown nor
                                // given new hit geometry, but its entry and index are still set,
                                // which keeps three entries per gap.
                                if (offset < 32 || PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                                {
                                    g = null;
                                }

                                DrawColumnBorderThumbGeometry(drawingContext, index, origin, g, this.MoveColumnBorder);

                                ThumbItems[ColumnThumbs][index].tag = columnDetail;
                                ThumbItems[ColumnThumbs][index].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_ColumMove");

                                // Each gap adds its entries in the order border, left space, right
                                // space, which MoveColumnBorder and GetAllowedMove read back as
                                // roles 0, 1 and 2 from index % 3.
                                index++;
                            }

                            thumbStart = position + thumbPosition;
                            g = DrawColumnWidthThumb(topRuler, bottomRuler, thumbStart, true, drawInvisibleColumnSpaceThumbs);
                            if (g != null)
                            {
                                var origin = new Point(g.Bounds.Left + (g.Bounds.Width / 2), g.Bounds.Top + (g.Bounds.Height / 2));
                                DrawColumnBorderThumbGeometry(drawingContext, index, origin, g, this.MoveColumnBorder);
                                ThumbItems[ColumnThumbs][index].tag = columnDetail;
                                ThumbItems[ColumnThumbs][index].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_ColumLeftSpace");
                                index++;
                            }

                            thumbStart = position + thumbPosition + offset;
                            g = DrawColumnWidthThumb(topRuler, bottomRuler, thumbStart, false, drawInvisibleColumnSpaceThumbs);
                            if (g != null)
                            {
                                var origin = new Point(g.Bounds.Left + (g.Bounds.Width / 2), g.Bounds.Top + (g.Bounds.Height / 2));
                                DrawColumnBorderThumbGeometry(drawingContext, index, origin, g, this.MoveColumnBorder);
                                ThumbItems[ColumnThumbs][index].tag = columnDetail;
                                ThumbItems[ColumnThumbs][index].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_ColumRightSpace");
                                index++;
                            }
                        }

                        // Advances by the column width and its space in pixels.
                        position += thumbPosition + offset;
                        i++;
                    }

                    if (AltMode)
                    {
                        // With AltMode on, the column spans are drawn as arrow stops, using pl /
                        // ScaleLength to turn column units into pixels.
                        var arrowList = this.GetArrowStopsColumns(lengthOffset, realLeftMargin, realRightMargin, pl, pl / ScaleLength);
                        DrawArrowList(drawingContext, pl, lengthOffset, (topRuler + bottomRuler) / 2, arrowList, scaleLengthUserUnits);
                    }
                }

                // The indent thumbs are placed from BeginningNumberMark and realRightMargin, which
                // the text box or the cursor column may have moved above. Each position goes
                // through this class's mirroring, which in multi-column right-to-left layout
                // mirrors within the cursor column.
                if (ShouldShowParagraphControls)
                {
                    Point origin = default(Point);
                    Point start = default(Point);
                    List<LineSegment> segments = null;

                    // First line indent thumb
                    origin = new Point(BeginningNumberMark + firstLineIndentUserUnits * p, 0);
                    // The first-line thumb is a downward-pointing mark at the top edge, y 0, while
                    // the hanging and right indent thumbs point upward from bottomRuler + 2.
                    origin = MirrorPointIfRightToLeft(origin);
                    segments = CreateUppermark(origin.X, origin.Y, ref start);
                    DrawGeometry(drawingContext, ThumbItem.FirstLineIndentThumb, DragThumbs, start, origin, segments);

                    // Hanging indent thumb
                    origin = new Point(BeginningNumberMark + leftIndentUserUnits * p, bottomRuler + 2);
                    origin = MirrorPointIfRightToLeft(origin);
                    segments = CreateDownmark(origin.X, origin.Y, ref start);
                    DrawGeometry(drawingContext, ThumbItem.HangingIndentThumb, DragThumbs, start, origin, segments);

                    // Right indent thumb
                    origin = new Point(lengthOffset + realRightMargin - rightIndentUserUnits * p, bottomRuler + 2);
                    origin = MirrorPointIfRightToLeft(origin);
                    segments = CreateDownmark(origin.X, origin.Y, ref start);
                    DrawGeometry(drawingContext, ThumbItem.RightIndentThumb, DragThumbs, start, origin, segments);

                    // Left indent thumb
                    origin = new Point(BeginningNumberMark + leftIndentUserUnits * p, bottomRuler + 2);
                    origin = MirrorPointIfRightToLeft(origin);
                    // The left indent handle is an 8 by 6 rectangle under the hanging thumb, at
                    // the same x and starting 4 px left of it. It is stored as a RectangleGeometry
                    // for hit testing.
                    Point leftIndentTopLeft = new Point((int)origin.X - 4 + PixelRuler.pixelOffset, origin.Y);
                    Point leftIndentBottomRight = new Point(leftIndentTopLeft.X + 8, leftIndentTopLeft.Y + 6);
                    Rect leftIndentRect = new Rect(leftIndentTopLeft, leftIndentBottomRight);
                    drawingContext.DrawRectangle(PixelRuler.brushThumbFill, PixelRuler.ThumbBorderPen, leftIndentRect);
                    ThumbItems[DragThumbs][(int)ThumbItem.LeftIndentThumb].itemGeometry = new RectangleGeometry(leftIndentRect);
                    ThumbItems[DragThumbs][(int)ThumbItem.LeftIndentThumb].location = origin;

                    // Tab stops
                    index = 0;
                    // Tab numbering restarts at 0 in the tab group. A tab being dragged off the
                    // ruler is drawn once, in the to-be-deleted style, at its stored position. Any
                    // other tab with a nonzero drag offset gets a ghost at its stored position
                    // plus a marker at the offset position.
                    if (TabStopsList != null && TabStopsList.Count > 0)
                    {
                        foreach (WordApp.Dialogs.TabStop tabStop in TabStopsList)
                        {
                            // preDeleteState counts only for the tab thumb currently being
                            // tracked, matched by group type and index.
                            bool isPreDeleted = trackingObject != null &&
                                trackingObject.type == TabThumbs &&
                                trackingObject.index == index &&
                                preDeleteState;

                            if (isPreDeleted)
                            {
                                double pos = tabStop.PositionTw;
                                index = DrawTabStop(drawingContext, scaleLengthUserUnits, pl, bottomRuler, BeginningNumberMark, index, tabStop, pos, true, false);
                            }
                            else
                            {
                                double pos = tabStop.PositionTw;

                                // Draw the ghost of the tab stop at its original position while dragging
                                if (tabStop.PositionOffsetTw != 0)
                                {
                                    index = DrawTabStop(drawingContext, scaleLengthUserUnits, pl, bottomRuler, BeginningNumberMark, index, tabStop, pos, true, true);
                                }

                                pos = tabStop.PositionTw + tabStop.PositionOffsetTw;
                                // DrawTabStop returns the next index and ghost drawings leave it
                                // unchanged. With this class's DrawTabThumb, every tab stop
                                // therefore takes exactly one index, and thumb indexes match
                                // TabStopsList positions.
                                index = DrawTabStop(drawingContext, scaleLengthUserUnits, pl, bottomRuler, BeginningNumberMark, index, tabStop, pos, false, false);
                            }
                        }
                    }
                }
            }
            finally
            {
                PopClipSelf(drawingContext);
            }
        }

        /// <summary>
        /// Draws one tab marker and, unless it is a ghost, records its thumb under index thumbItem
        /// and returns thumbItem + 1; ghosts return thumbItem unchanged. The drag origin is the
        /// centre for center, decimal and bar tabs, the top-left corner for left tabs and the
        /// top-right for right tabs, with the corners swapped in right-to-left layout. The tooltip
        /// names the alignment as it appears on screen.
        /// </summary>
        private int DrawTabStop(DrawingContext drawingContext, double ScaleLengthUserUnits, double length, double bottomRuler, double zeroScalePosition, int thumbItem, WordApp.Dialogs.TabStop tabStop, double pos, bool markAsToBeDeleted, bool ghostDrawing)
        {
            // Display the tab stop thumb
            DrawingGroup g = this.DrawTabThumb(
                tabStop,
                zeroScalePosition,
                bottomRuler,
                length,
                ScaleLengthUserUnits,
                pos,
                markAsToBeDeleted);

            if (g != null)
            {
                Point origin = new Point(
                    g.Bounds.Left + (g.Bounds.Width / 2),
                    g.Bounds.Top + (g.Bounds.Height / 2));

                // For different alignments we need to modify the drawing geometry points
                switch (tabStop.Alignment)
                {
                    case TabElementAlignment.JC_CENTER:
                    case TabElementAlignment.JC_DECIMAL:
                    case TabElementAlignment.JC_BAR:
                        // No modification needed.
                        origin = new Point(g.Bounds.Left + (g.Bounds.Width / 2), g.Bounds.Top + (g.Bounds.Height / 2));
                        break;

                    case TabElementAlignment.JC_LEFT:
                        if (FlipRightToLeft)
                        {
                            origin = g.Bounds.TopRight;
                        }
                        else
                        {
                            origin = g.Bounds.TopLeft;
                        }

                        break;

                    case TabElementAlignment.JC_RIGHT:
                        if (FlipRightToLeft)
                        {
                            origin = g.Bounds.TopLeft;
                        }
                        else
                        {
                            origin = g.Bounds.TopRight;
                        }

                        break;
                }

                this.DrawTabThumbGeometry(drawingContext, thumbItem, origin, g, ghostDrawing);

                if (!ghostDrawing)
                {
                    // The tab stop object is kept as tag, so it can be read back from the thumb
                    // entry.
                    ThumbItems[TabThumbs][thumbItem].tag = tabStop;

                    // Setup tooltip text based on alignemnt type
                    switch (tabStop.Alignment)
                    {
                        case TabElementAlignment.JC_LEFT:

                            if (FlipRightToLeft)
                            {
                                ThumbItems[TabThumbs][thumbItem].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TabStopRight");
                            }
                            else
                            {
                                ThumbItems[TabThumbs][thumbItem].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TabStopLeft");
                            }

                            break;

                        case TabElementAlignment.JC_CENTER:
                            ThumbItems[TabThumbs][thumbItem].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TabStopCenter");
                            break;

                        case TabElementAlignment.JC_RIGHT:

                            if (FlipRightToLeft)
                            {
                                ThumbItems[TabThumbs][thumbItem].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TabStopLeft");
                            }
                            else
                            {
                                ThumbItems[TabThumbs][thumbItem].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TabStopRight");
                            }

                            break;

                        case TabElementAlignment.JC_DECIMAL:
                            ThumbItems[TabThumbs][thumbItem].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TabStopDecimal");
                            break;

                        case TabElementAlignment.JC_BAR:
                            ThumbItems[TabThumbs][thumbItem].Tooltip = OfficeSuite.Localization.LocalizersRegistry.Localize("Ruler_TabStopBar");
                            break;
                    }

                    thumbItem++;
                }
            }

            return thumbItem;
        }

        // Draw the ruler marks
        protected override void RenderScaleMarks(DrawingContext drawingContext, double ScaleLengthUserUnits, double ScaleZeroPositionUserUnits, double MarkLength, double length, double lengthOffset, double topRuler, double bottomRuler, double center)
        {
            // If multi column document compute the left margin based on cursor position
            if (HasMoreThanOneColumn)
            {
                // In multi-column layout the scale zero moves to the start of the cursor column.
                // It starts from ScaleZeroPosition (StartMargin in right-to-left layout, where the
                // column index is also counted from the other end) and adds the width and space of
                // each earlier column. With columns of width 3000 and space 500 and cursor column
                // 2, 7000 is added before ValueConverter converts the sum.
                double leftMargin = ScaleZeroPosition;
                int cursorColumn = this.PageColumnSettings.CurrentCursorPageColumn;
                if (this.FlipRightToLeft)
                {
                    leftMargin = this.StartMargin;
                    cursorColumn = ColumnDetails.Count - cursorColumn - 1;
                }

                // A cursor column past the end wraps around, so with three columns an index of 4
                // is treated as 1.
                if (cursorColumn >= ColumnDetails.Count)
                {
                    cursorColumn = cursorColumn % ColumnDetails.Count;
                }

                for (int i = 0; i < cursorColumn; i++)
                {
                    leftMargin += ColumnDetails[i].ColumnWidth + ColumnDetails[i].ColumnSpace;
                }

                ScaleZeroPositionUserUnits =
                     (double)ValueConverter.Convert(leftMargin, typeof(double), null, null);
            }

            // draw scale marks
            base.RenderScaleMarks(drawingContext, ScaleLengthUserUnits, ScaleZeroPositionUserUnits, MarkLength, length, lengthOffset, topRuler, bottomRuler, center);
        }

        /// <summary>
        /// Draw thumbs for drag indent.
        /// </summary>
        /// <param name="drawingContext">Drawing context.</param>
        /// <param name="item">Thumb index.</param>
        /// <param name="ThumbType">Thumb type.</param>
        /// <param name="start">Start position.</param>
        /// <param name="origin">Origin position.</param>
        /// <param name="segments">Thumb segments.</param>
        /// <returns>return Geometry.</returns>
        private Geometry DrawGeometry(DrawingContext drawingContext, ThumbItem item, int ThumbType, Point start, Point origin, List<LineSegment> segments)
        {
            // The path is closed from start through the segment points and filled and outlined
            // with the thumb brush and pen. Its geometry and origin go into the given thumb entry,
            // so hit testing and dragging use what was just drawn.
            Geometry geometry = new PathGeometry(new List<PathFigure> { new PathFigure(start, segments, true) });
            drawingContext.DrawGeometry(PixelRuler.brushThumbFill, PixelRuler.ThumbBorderPen, geometry);

            // Setup the ThumbItem members
            ThumbItems[ThumbType][(int)item].itemGeometry = geometry;
            ThumbItems[ThumbType][(int)item].location = origin;
            return geometry;
        }

        /// <summary>
        /// Create and draw tab stop thumb.
        /// </summary>
        /// <param name="tab">Tab stop reference.</param>
        /// <param name="lengthOffset">Length offset.</param>
        /// <param name="bottomRuler">Bottom ruler.</param>
        /// <param name="length">Length.</param>
        /// <param name="scaleLengthUserUnits">User units of scale length.</param>
        /// <param name="start">Start position.</param>
        /// <param name="toBeDeleted">Indicate if the tab stop will be deleted.</param>
        /// <returns>return Tab thumb group.</returns>
        protected virtual DrawingGroup DrawTabThumb(
            WordApp.Dialogs.TabStop tab,
            double lengthOffset,
            double bottomRuler,
            double length,
            double scaleLengthUserUnits,
            double start,
            bool toBeDeleted)
        {
            // The tab position is converted through ValueConverter when one is set, then scaled to
            // pixels by length over scaleLengthUserUnits. OnRender passes BeginningNumberMark as
            // lengthOffset, so positions are measured from the start of the text area or cursor
            // column. Each shape is built from thin rectangles on an 8 px box whose coordinates
            // are truncated to whole pixels plus pixelOffset. A tab marked for deletion is
            // outlined with NumberMarksPen.
            DrawingGroup tabGroup = new DrawingGroup();

            // Compute figure values
            int thumbSize = 8;
            double pos = (ValueConverter != null ? (double)(ValueConverter.Convert(start, typeof(double), null, null)) : start) * length /
                scaleLengthUserUnits;

            Pen borderPen = PixelRuler.ThumbBorderPen;
            if (toBeDeleted)
            {
                borderPen = PixelRuler.NumberMarksPen;
            }

            // Select alignament based drawing
            var alignment = FlipAlignment(tab.Alignment);
            // FlipAlignment is applied first, so in right-to-left layout a left tab is drawn with
            // the right-tab shape and the other way round.
            switch (alignment)
            {
                case TabElementAlignment.JC_LEFT:

                    // Left tab: a 1 px vertical bar at the box's left edge and a base along its
                    // bottom extending right, anchored at the tab position.
                    Rect rectLeft = new Rect(
                        (int)(pos + lengthOffset) + PixelRuler.pixelOffset,
                        (int)(bottomRuler - thumbSize + 1) + PixelRuler.pixelOffset,
                        thumbSize,
                        thumbSize);
                    rectLeft = MirrorRectIfRightToLeft(rectLeft);
                    Rect tabLeft1 = new Rect(
                        rectLeft.TopLeft,
                        new Point(rectLeft.BottomLeft.X + 1, rectLeft.BottomLeft.Y));

                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabLeft1));

                    Rect tabLeft2 = new Rect(
                        rectLeft.BottomLeft,
                        new Point(rectLeft.BottomRight.X + 1, rectLeft.BottomRight.Y + 1));

                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabLeft2));
                    break;
                case TabElementAlignment.JC_CENTER:

                    // Centre tabs start the box half its width, 4 px, left of the position, and
                    // the vertical bar moved back by thumbSize / 2 then sits on the position. In
                    // right-to-left layout the mirrored box is shifted left by its width.
                    Rect rectCenter = new Rect(
                        ((int)(pos + lengthOffset - thumbSize / 2)) + PixelRuler.pixelOffset,
                        (int)(bottomRuler - thumbSize + 1) + PixelRuler.pixelOffset,
                        thumbSize,
                        thumbSize);
                    rectCenter = MirrorRectIfRightToLeft(rectCenter);

                    if (FlipRightToLeft)
                    {
                        rectCenter.Offset(-rectCenter.Width, 0);
                    }

                    Rect tabCenter1 = new Rect(
                       rectCenter.TopLeft,
                       new Point(rectCenter.BottomLeft.X + 1, rectCenter.BottomLeft.Y));
                    tabCenter1.Offset(thumbSize / 2, 0);

                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabCenter1));

                    Rect tabCenter2 = new Rect(
                        rectCenter.BottomLeft,
                        new Point(rectCenter.BottomRight.X + 3, rectCenter.BottomRight.Y + 1));
                    tabCenter2.Offset(-1, 0);

                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabCenter2));
                    break;
                case TabElementAlignment.JC_RIGHT:

                    // Right tab: the box ends at the position with the bar on its right edge. In
                    // right-to-left layout the mirrored box is shifted left by twice its width.
                    Rect rectRight = new Rect(
                        ((int)(pos + lengthOffset - thumbSize)) + PixelRuler.pixelOffset,
                        (int)(bottomRuler - thumbSize + 1) + PixelRuler.pixelOffset,
                        thumbSize,
                        thumbSize);
                    rectRight = MirrorRectIfRightToLeft(rectRight);

                    if (FlipRightToLeft)
                    {
                        rectRight.Offset(-rectRight.Width * 2, 0);
                    }

                    Rect tabRight1 = new Rect(
                        rectRight.TopRight,
                        new Point(rectRight.BottomRight.X + 1, rectRight.BottomRight.Y));
                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabRight1));

                    Rect tabRight2 = new Rect(
                        rectRight.BottomLeft,
                        new Point(rectRight.BottomRight.X + 1, rectRight.BottomRight.Y + 1));
                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabRight2));

                    break;
                case TabElementAlignment.JC_DECIMAL:

                    Rect rectDecimal = new Rect(
                        ((int)(pos + lengthOffset - thumbSize / 2)) + PixelRuler.pixelOffset,
                        (int)(bottomRuler - thumbSize + 1) + PixelRuler.pixelOffset,
                        thumbSize,
                        thumbSize);
                    rectDecimal = MirrorRectIfRightToLeft(rectDecimal);

                    if (FlipRightToLeft)
                    {
                        rectDecimal.Offset(-rectDecimal.Width, 0);
                    }

                    Rect tabDecimal1 = new Rect(
                       rectDecimal.TopLeft,
                       new Point(rectDecimal.BottomLeft.X + 1, rectDecimal.BottomLeft.Y));
                    tabDecimal1.Offset(thumbSize / 2, 0);

                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabDecimal1));

                    Rect tabDecimal2 = new Rect(
                        rectDecimal.BottomLeft,
                        new Point(rectDecimal.BottomRight.X + 3, rectDecimal.BottomRight.Y + 1));
                    tabDecimal2.Offset(-1, 0);

                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabDecimal2));

                    // The decimal tab has the centre shape plus a small square just right of the
                    // base, 3 px up.
                    Rect tabDecimal3 = new Rect(
                        rectDecimal.BottomRight,
                        new Point(rectDecimal.BottomRight.X + 1, rectDecimal.BottomRight.Y + 1));
                    tabDecimal3.Offset(1, -3);

                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabDecimal3));
                    break;
                case TabElementAlignment.JC_BAR:

                    // Bar tab: only the vertical bar is drawn.
                    Rect rectBar = new Rect(
                        (int)(pos + lengthOffset) + PixelRuler.pixelOffset,
                        (int)(bottomRuler - thumbSize + 1) + PixelRuler.pixelOffset,
                        thumbSize,
                        thumbSize);
                    rectBar = MirrorRectIfRightToLeft(rectBar);

                    Rect tabBar1 = new Rect(
                        rectBar.TopLeft,
                        new Point(rectBar.BottomLeft.X + 1, rectBar.BottomLeft.Y + 1));

                    tabGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, tabBar1));
                    break;
            }

            return tabGroup;
        }

        /// <summary>
        /// Draw tab thumb and add new element in Thumb list.
        /// </summary>
        /// <param name="drawingContext">Drawing context.</param>
        /// <param name="item">Thumb index .</param>
        /// <param name="origin">Origin position.</param>
        /// <param name="drawing">Drawing group.</param>
        /// <param name="ghostDrawing">If this is a ghost drawing.</param>
        private void DrawTabThumbGeometry(DrawingContext drawingContext, int item, Point origin, DrawingGroup drawing, bool ghostDrawing)
        {
            Geometry geometry = drawing.ClipGeometry;

            drawingContext.DrawDrawing(drawing);
            if (!ghostDrawing)
            {
                // The tab group is padded with empty entries until index item exists. Each real
                // tab thumb is made deletable, hit-tested by the bounds of its drawing and moved
                // through MoveTabStop; ghost drawings are only painted.
                while (ThumbItems[TabThumbs].Count <= item)
                {
                    ThumbItems[TabThumbs].Add(new ThumbItemData());
                }

                ThumbItems[TabThumbs][item].type = TabThumbs;
                ThumbItems[TabThumbs][item].index = item;
                ThumbItems[TabThumbs][item].CanBeDeleted = true;
                ThumbItems[TabThumbs][item].itemGeometry = new RectangleGeometry(drawing.Bounds);
                ThumbItems[TabThumbs][item].location = origin;
                ThumbItems[TabThumbs][item].updateAction = MoveTabStop;
            }
        }

        // Get the tabThumb index
        private int GetTabThumbIndex(int trackingObj)
        {
            // Subtracts from the given value the difference between the number of thumb groups and
            // the number of tab stops.
            return trackingObj - ((ThumbItems.Count - TabStopsList.Count));
        }

        // Move tabs stops thumb
        private bool MoveTabStop(double delta)
        {
            // While the button is held, the drag only sets a preview offset. mouseDownDelta pixels
            // are converted to scale units by (ScaleLength + BalloonPaneWidth) / Length, and the
            // move is accepted while the new position plus StartMargin stays between 0 and
            // ScaleLength. With Length 960, ScaleLength 12240 and no balloon pane, a 48 px drag
            // gives 612.
            if (mouseDown)
            {
                bool canMove = false;
                int index = trackingObject.index;

                if (TabStopsList == null ||
                    TabStopsList.Count <= index)
                {
                    return false;
                }

                double pos = this.mouseDownDelta / this.Length * (ScaleLength + BalloonPaneWidth);
                if (this.mouseDownDelta > 0)
                {
                    if ((TabStopsList[index].PositionTw + pos + StartMargin) < ScaleLength)

                    {
                        canMove = true;
                    }
                }
                else
                {
                    if ((TabStopsList[index].PositionTw + pos + StartMargin) > 0)
                    {
                        canMove = true;
                    }
                }

                if (canMove)
                {
                    // The offset is truncated to an int. OnRender draws the marker at PositionTw
                    // plus this offset and a ghost at PositionTw; PositionTw itself is not changed
                    // here.
                    TabStopsList[index].PositionOffsetTw = (int)pos;
                }

                return canMove;
            }
            else if (TabCommand != null && trackingObject != null &&
                trackingObject.type == TabThumbs)
            {
                // After release, the tracked tab is deleted if its thumb was flagged DoDelete, and
                // otherwise moved by the same converted drag distance. Both go through TabCommand
                // with ApplyToDocument set, and the delete names the tab by its position, with
                // index -1.
                int index = trackingObject.index;
                if (ThumbItems[trackingObject.type][trackingObject.index].DoDelete)
                {
                    if (TabStopsList == null ||
                        TabStopsList.Count <= index)
                    {
                        return false;
                    }

                    // A tab stop is deleted if dragged outside the tab stop ruler
                    TabCommand.Execute(
                        new DocProperties.TabStopsCommandArg()
                        {
                            TabStopIndex = -1,
                            DeltaPos = TabStopsList[index].PositionTw,
                            ApplyToDocument = true,
                            DeleteTabStop = true,
                        });
                }
                else
                {
                    double pos = this.mouseDownDelta / this.Length * (ScaleLength + BalloonPaneWidth);
                    TabCommand.Execute(
                        new DocProperties.TabStopsCommandArg()
                        {
                            TabStopIndex = index,
                            DeltaPos = pos,
                            ApplyToDocument = true,
                            DeleteTabStop = false,
                        });
                }
            }

            // After release, true is returned whether or not a command ran; false comes only from
            // a refused preview or an index beyond the tab list.
            return true;
        }

        // Create a segments list for upper pointy thumb
        private List<LineSegment> CreateUppermark(double xoffset, double yoffset, ref Point start)
        {
            // Builds a five-point outline 8 px wide centred on xoffset: the top edge at yoffset,
            // sides running 4 px down, and a tip 8 px below at the centre, so the mark points
            // down. The start corner is returned through start and repeated as the first segment.
            List<LineSegment> segments = new List<LineSegment>();
            xoffset -= 5;

            start = new Point((int)xoffset + 1 + PixelRuler.pixelOffset, PixelRuler.pixelOffset + (int)yoffset);

            segments.Add(new LineSegment(start, true));
            segments.Add(new LineSegment(new Point((int)xoffset + 1 + PixelRuler.pixelOffset, (int)(4 + yoffset) + PixelRuler.pixelOffset), true));
            segments.Add(new LineSegment(new Point((int)(xoffset + 5) + PixelRuler.pixelOffset, PixelRuler.pixelOffset + (int)(8 + yoffset)), true));
            segments.Add(new LineSegment(new Point((int)(xoffset + 9) + PixelRuler.pixelOffset, PixelRuler.pixelOffset + (int)(4 + yoffset)), true));
            segments.Add(new LineSegment(new Point((int)(xoffset + 9) + PixelRuler.pixelOffset, PixelRuler.pixelOffset + (int)yoffset), true));

            return segments;
        }

        // Create a segments list for down pointy thumb
        private List<LineSegment> CreateDownmark(double xoffset, double yoffset, ref Point start)
        {
            // Mirror of CreateUppermark: the flat edge lies at yoffset and the tip 8 px above it,
            // so the mark points up from the bottom of the ruler.
            List<LineSegment> segments = new List<LineSegment>();
            xoffset -= 5;

            start = new Point((int)xoffset + 1 + PixelRuler.pixelOffset, (int)yoffset + PixelRuler.pixelOffset);
            segments.Add(new LineSegment(start, true));
            segments.Add(new LineSegment(new Point((int)xoffset + 1 + PixelRuler.pixelOffset, (int)(-4 + yoffset) + PixelRuler.pixelOffset), true));
            segments.Add(new LineSegment(new Point((int)(xoffset + 5) + PixelRuler.pixelOffset, (int)(-8 + yoffset) + PixelRuler.pixelOffset), true));
            segments.Add(new LineSegment(new Point((int)(xoffset + 9) + PixelRuler.pixelOffset, (int)(-4 + yoffset) + PixelRuler.pixelOffset), true));
            segments.Add(new LineSegment(new Point((int)(xoffset + 9) + PixelRuler.pixelOffset, (int)yoffset + PixelRuler.pixelOffset), true));

            return segments;
        }

        // Get Indent values in local units
        protected void GetIndentValuesInLocalUnits(
            out double FirstLineIndentUserUnits,
            out double LeftIndentUserUnits,
            out double RightIndentUserUnits)
        {
            // Without a converter the raw values are returned. The first-line result is in both
            // cases the sum LeftIndent + FirstLineIndent, not the relative value.
            FirstLineIndentUserUnits = LeftIndent + FirstLineIndent;
            LeftIndentUserUnits = LeftIndent;
            RightIndentUserUnits = RightIndent;
            if (ValueConverter == null)
            {
                return;
            }

            FirstLineIndentUserUnits =
                (double)ValueConverter.Convert(LeftIndent + FirstLineIndent, typeof(double), null, null);
            LeftIndentUserUnits =
                (double)ValueConverter.Convert(LeftIndent, typeof(double), null, null);
            RightIndentUserUnits =
                (double)ValueConverter.Convert(RightIndent, typeof(double), null, null);
        }

        // Compute the arrow stop columns
        protected List<RulerArrowInfo> GetArrowStopsColumns(
            double lengthOffset,
            double lMargin,
            double rMargin,
            double length,
            double unitsToPixels)
        {
            // Builds the AltMode spans from the left margin: a dark span from 0 to lMargin, then
            // for each column a white span for its width and a dark span for its space, ending
            // with a dark span to length. The first column's space always counts; later spaces are
            // drawn and added to the running width only when marked SpaceOnly. With lMargin 96,
            // unitsToPixels 1/15 and a first column 4320 wide with space 720, the spans run 96 to
            // 384 and 384 to 432.
            if (!HasTable && HasMoreThanOneColumn)
            {
                List<RulerArrowInfo> arrowArray = new List<RulerArrowInfo>();

                // Left margin
                bool first = true;
                double etColumnWidth = 0;

                foreach (IPageColumnDetails columnDetail in ColumnDetails)
                {
                    if (first)
                    {
                        // First column
                        arrowArray.Add(new RulerArrowInfo(0, lMargin, PixelRuler.brushDarkFill));
                        arrowArray.Add(new RulerArrowInfo(
                            lMargin,
                            lMargin + (columnDetail.ColumnWidth * unitsToPixels),
                            PixelRuler.brushWhiteFill));

                        arrowArray.Add(new RulerArrowInfo(
                            lMargin + (columnDetail.ColumnWidth * unitsToPixels),
                            lMargin + ((columnDetail.ColumnWidth + columnDetail.ColumnSpace) * unitsToPixels),
                            PixelRuler.brushDarkFill));
                        etColumnWidth += columnDetail.ColumnWidth + columnDetail.ColumnSpace;
                        first = false;
                    }
                    else
                    {
                        // Rest of columns
                        arrowArray.Add(new RulerArrowInfo(
                            lMargin + (etColumnWidth * unitsToPixels),
                            lMargin + ((etColumnWidth + columnDetail.ColumnWidth) * unitsToPixels),
                            PixelRuler.brushWhiteFill));
                        if (columnDetail.ColumnSpaceVisible == ColumnSpaceVisible.SpaceOnly)
                        {
                            arrowArray.Add(new RulerArrowInfo(
                                lMargin + ((etColumnWidth + columnDetail.ColumnWidth) * unitsToPixels),
                                lMargin + ((etColumnWidth + columnDetail.ColumnWidth + columnDetail.ColumnSpace) * unitsToPixels),
                                PixelRuler.brushDarkFill));
                            etColumnWidth += columnDetail.ColumnWidth + columnDetail.ColumnSpace;
                        }
                        else
                        {
                            etColumnWidth += columnDetail.ColumnWidth;
                        }
                    }
                }

                // Right margin
                arrowArray.Add(new RulerArrowInfo(
                    lMargin + (etColumnWidth * unitsToPixels),
                    length,
                    PixelRuler.brushDarkFill));

                return arrowArray;
            }

            return new List<RulerArrowInfo>();
        }

        // Compute the arrow stops if a table exists
        protected override List<RulerArrowInfo> GetArrowStops(
            double lengthOffset,
            double length,
            double unitsToPixels)
        {
            // If page has no table, nor more than one column draw the default arrow stops
            if (!HasTable && HasMoreThanOneColumn)
            {
                // In multi-column layout without a table, the base arrow stops are suppressed;
                // OnRender draws the column spans from GetArrowStopsColumns in that case.
                return new List<RulerArrowInfo>();
            }

            return base.GetArrowStops(lengthOffset, length, unitsToPixels);
        }

        /// <summary>
        /// Draw the border thumb.
        /// </summary>
        /// <param name="topRuler">Top limit.</param>
        /// <param name="bottomRuler">Bottom limit.</param>
        /// <param name="start">Start point.</param>
        /// <returns>A drawing group.</returns>
        protected virtual DrawingGroup DrawColumnBorderThumb(
            double topRuler,
            double bottomRuler,
            double start)
        {
            // The border thumb is a 10 by 12 block, centred vertically between topRuler and
            // bottomRuler and starting 4 px left of start. Two 5 by 6 blocks are drawn over its
            // top-left and bottom-right quarters.
            DrawingGroup resultGroup = new DrawingGroup();

            double thumbHeight = (bottomRuler + topRuler) / 2;
            int thumbSize = 6;

            double pos = start;

            Rect r1 = new Rect(
                (int)(pos - thumbSize + 2) + PixelRuler.pixelOffset,
                (int)(thumbHeight - thumbSize) + PixelRuler.pixelOffset,
                (2 * thumbSize) - 2,
                2 * thumbSize);

            resultGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, PixelRuler.ThumbBorderPen, r1));

            r1 = new Rect(r1.Left, r1.Top, thumbSize - 1, thumbSize);
            resultGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, PixelRuler.ThumbBorderPen, r1));

            r1 = new Rect(r1.Left + thumbSize - 1, r1.Top + thumbSize, thumbSize - 1, thumbSize);
            resultGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, PixelRuler.ThumbBorderPen, r1));

            return resultGroup;
        }

        /// <summary>
        /// Draws one bracket-shaped width thumb for a column gap edge, built from zero-width and
        /// zero-height rectangles. Visible thumbs sit just inside the gap: thumbSize / 2 is the
        /// integer 2, so a left thumb moves 4 px right of start and a right thumb 7 px left of it.
        /// Invisible thumbs are moved to the outside instead and drawn without a border pen.
        /// </summary>
        protected virtual DrawingGroup DrawColumnWidthThumb(
            double topRuler,
            double bottomRuler,
            double start,
            bool isLeft,
            bool drawInvisible)
        {
            DrawingGroup resultGroup = new DrawingGroup();

            double thumbHeight = (bottomRuler + topRuler) / 2;
            int thumbSize = 5;
            Pen borderPen = PixelRuler.ThumbBorderPen;

            if (drawInvisible)
            {
                borderPen = null;
            }

            double pos = start;

            if (drawInvisible)
            {
                if (isLeft)
                {
                    pos -= thumbSize + (thumbSize / 2);
                }
                else
                {
                    pos += (thumbSize / 2) + 2;
                }
            }
            else
            {
                if (isLeft)
                {
                    pos += (thumbSize / 2) + 2;
                }
                else
                {
                    pos -= thumbSize + (thumbSize / 2);
                }
            }

            Rect column = new Rect(
                (int)(pos + 1) + PixelRuler.pixelOffset,
                (int)(thumbHeight - thumbSize) + PixelRuler.pixelOffset,
                (2 * thumbSize) - 2,
                thumbSize);

            // The left thumb is a horizontal line at the bottom of the bracket joined to a
            // vertical line at its right end. The right thumb is a horizontal line at the top
            // joined to a vertical line at its left end.
            if (isLeft)
            {
                Rect r1 = new Rect(column.Left - 1, 3 + column.Top + (2 * thumbSize) - 1, thumbSize - 1, 0);
                resultGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, r1));

                r1 = new Rect(column.Left + thumbSize - 2, 3 + column.Top, 0, (2 * thumbSize) - 2);
                resultGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, r1));
            }
            else
            {
                Rect r1 = new Rect(column.Left, -2 + column.Top, thumbSize - 1, 0);
                resultGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, r1));

                r1 = new Rect(column.Left, -2 + column.Top, 0, (2 * thumbSize) - 2);
                resultGroup.Children.Add(DrawRectangleInDirection(PixelRuler.brushDarkFill, borderPen, r1));
            }

            return resultGroup;
        }

        /// <summary>
        /// Draw thumbs for columnshift.
        /// </summary>
        /// <param name="drawingContext">Drawing context.</param>
        /// <param name="item">Thumb index.</param>
        /// <param name="origin">Origin position.</param>
        /// <param name="drawing">Drawning group.</param>
        /// <param name="updateAction">Update action.</param>
        private void DrawColumnBorderThumbGeometry(DrawingContext drawingContext, int item, Point origin, DrawingGroup drawing, Predicate<double> updateAction)
        {
            // A null drawing paints nothing and keeps any hit geometry the entry already had. The
            // entry is still created or updated with its type, index, location and update
            // delegate.
            if (drawing != null)
            {
                Geometry geometry = drawing.ClipGeometry;
                drawingContext.DrawDrawing(drawing);
            }

            while (ThumbItems[ColumnThumbs].Count <= item)
            {
                ThumbItems[ColumnThumbs].Add(new ThumbItemData());
            }

            // Setup the ThumbItem's members
            ThumbItems[ColumnThumbs][item].type = ColumnThumbs;
            ThumbItems[ColumnThumbs][item].index = item;
            if (drawing != null)
            {
                ThumbItems[ColumnThumbs][item].itemGeometry = new RectangleGeometry(drawing.Bounds);
            }

            ThumbItems[ColumnThumbs][item].location = origin;
            ThumbItems[ColumnThumbs][item].updateAction = updateAction;
        }

        // Compute the allowed distance between column space
        private double GetAllowedMove(double delta, int trackingObjectIndex)
        {
            // Returns how far the current drag overshoots what is allowed, or 0 when it fits. The
            // distance checked is mouseDownDelta; the column is the index / 3 and the role is
            // trackingObject.index % 3. The minimum column width of 720 column units is converted
            // to pixels. A tracked index beyond the columns gives -delta.
            double etDelta = 0;
            int selectedColumn = trackingObjectIndex;
            selectedColumn = selectedColumn / 3;
            int selectedColumnBorder = trackingObject.index % 3;
            double minColumnWidth = 720;
            minColumnWidth = minColumnWidth * this.Length / this.ScaleLength;
            if (selectedColumn >= ColumnDetails.Count)
            {
                // delta must be 0 so the left side of the column will not change
                return -delta;
            }

            if (mouseDownDelta > 0)
            {
                // Dragging a left-space thumb right may move it at most across the gap, or half
                // the gap with equal widths: a 48 px gap and a 60 px drag overshoot by 12.
                if (selectedColumnBorder == 1)
                {
                    // Left handlers, right side of the column must be moved to the right side
                    if (PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                    {
                        double colume = this.ColumnDetails[selectedColumn].ColumnSpace * this.Length / this.ScaleLength;
                        if (colume / 2 > mouseDownDelta)
                        {
                            return 0;
                        }

                        etDelta = mouseDownDelta - (colume / 2);
                    }
                    else
                    {
                        double colume = this.ColumnDetails[selectedColumn].ColumnSpace * this.Length / this.ScaleLength;
                        if (colume > mouseDownDelta)
                        {
                            return 0;
                        }

                        etDelta = mouseDownDelta - colume;
                    }
                }
                else
                {
                    // Dragging a border or right-space thumb right shrinks the next column, which
                    // must keep the minimum width; for the last column the whole drag is refused
                    // by returning -mouseDownDelta. With a next column of 288 px and a 48 px
                    // minimum, a 260 px drag overshoots by 20.
                    if (ColumnDetails.Count <= selectedColumn + 1)
                    {
                        return -mouseDownDelta;
                    }

                    double rightColumnSide = this.ColumnDetails[selectedColumn + 1].ColumnWidth * this.Length / this.ScaleLength;
                    if ((minColumnWidth + mouseDownDelta) < rightColumnSide)
                    {
                        return 0;
                    }

                    etDelta = minColumnWidth + mouseDownDelta - rightColumnSide;
                }
            }
            else
            {
                // Dragging a right-space thumb left is limited by the gap width, or half of it
                // with equal widths, and the overshoot comes back negative.
                if (selectedColumnBorder == 2)
                {
                    // Right handlers, leftr column side must be moved to the left side
                    if (PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                    {
                        double column = this.ColumnDetails[selectedColumn].ColumnSpace * this.Length / this.ScaleLength;
                        if (column / 2 > -mouseDownDelta)
                        {
                            return 0;
                        }

                        etDelta = mouseDownDelta + (column / 2);
                    }
                    else
                    {
                        double column = this.ColumnDetails[selectedColumn].ColumnSpace * this.Length / this.ScaleLength;
                        if (column > -mouseDownDelta)
                        {
                            return 0;
                        }

                        etDelta = mouseDownDelta + column;
                    }
                }
                else
                {
                    // Dragging a border or left-space thumb left shrinks the selected column no
                    // further than the minimum width. A 288 px column with a 48 px minimum allows
                    // 240 px, and a 260 px drag returns -20.
                    double leftColumnSide = this.ColumnDetails[selectedColumn].ColumnWidth * this.Length / this.ScaleLength;
                    if (-mouseDownDelta < leftColumnSide - minColumnWidth)
                    {
                        return 0;
                    }

                    etDelta = mouseDownDelta + (leftColumnSide - minColumnWidth);
                }
            }

            return etDelta;
        }

        // Called during mouse drag for column movement.
        private bool MoveColumnBorder(double delta)
        {
            // While the button is held, the delegate only reports whether the drag fits. On
            // release, the overshoot is subtracted from mouseDownDelta, the result is flipped for
            // right-to-left layout, converted to column units and truncated, then written into
            // ColumnDetails according to the role. A 60 px drag with a 12 px overshoot, on a ruler
            // with Length 816 and ScaleLength 12240 and no balloon pane, moves 720.
            if (!mouseDown)
            {
                // Stop the drag using the same positions as at mouse move
                delta = mouseDownDelta;

                // Compute allowed distance
                double allowedDistance = GetAllowedMove(delta, trackingObject.index);
                delta = delta - allowedDistance;

                // If ruler has flipped. i.e. Is RTL, then we need to flip sign of delta
                delta = FlipDeltaIfRightToLeft(delta);

                int pos = (int)(delta / Length * (ScaleLength + BalloonPaneWidth));

                int selectedColumn = trackingObject.index;
                selectedColumn = selectedColumn / 3;

                switch (trackingObject.index % 3)
                {
                    // Role 0, the border thumb, shifts the boundary: the selected column widens
                    // and the next narrows by the same amount, keeping their total. With equal
                    // widths nothing changes.
                    case 0:
                        // Move whole column
                        if (PageColumnSettings == null ||
                            !PageColumnSettings.EqualColumnWidth)
                        {
                            if (ColumnDetails.Count > selectedColumn + 1)
                            {
                                ColumnDetails[selectedColumn + 1].ColumnWidth -= pos;
                            }

                            ColumnDetails[selectedColumn].ColumnWidth += pos;
                        }

                        break;
                    // Role 1 moves the column's end into its gap: the width grows and the space
                    // shrinks by the same amount. With equal widths the change goes to
                    // IncreaseColumnSpace with its sign reversed.
                    case 1:
                        // Move left side of the column
                        if (PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                        {
                            IncreaseColumnSpace(-pos, selectedColumn, true);
                        }
                        else
                        {
                            ColumnDetails[selectedColumn].ColumnWidth += pos;
                            ColumnDetails[selectedColumn].ColumnSpace -= pos;
                        }

                        break;
                    // Role 2 moves the far side of the gap: the space grows and the next column
                    // narrows by the same amount.
                    case 2:
                        // Move right side of the column
                        if (PageColumnSettings != null && PageColumnSettings.EqualColumnWidth)
                        {
                            IncreaseColumnSpace(pos, selectedColumn, false);
                        }
                        else
                        {
                            if (ColumnDetails.Count > selectedColumn + 1)
                            {
                                ColumnDetails[selectedColumn + 1].ColumnWidth -= pos;
                            }

                            ColumnDetails[selectedColumn].ColumnSpace += pos;
                        }

                        break;
                    default:
                        break;
                }

                // The command runs and the ruler is redrawn here, because the entries were changed
                // in place and the ColumnDetails change callback only fires when the property
                // itself is set.
                if (MoveColumnBorderCommand != null)
                {
                    MoveColumnBorderCommand.Execute(null);
                }

                this.InvalidateVisual();
            }
            else
            {
                // During the drag, any nonzero overshoot refuses the move.
                if (GetAllowedMove(delta, trackingObject.index) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        // Increase the space between columns and modify the column size if is necessary
        private void IncreaseColumnSpace(int value, int selectedColumn, bool left)
        {
            // With equal column widths, every column gets one new width and every SpaceOnly gap
            // one new space, and together they keep sectionWidth, the sum of widths and visible
            // spaces. With fewer than two columns there is nothing to share, so it returns at
            // once.
            if (ColumnDetails.Count < 2)
            {
                return;
            }

            int sectionWidth = 0;
            foreach (IPageColumnDetails columnDetail in ColumnDetails)
            {
                sectionWidth += columnDetail.ColumnWidth;
                if (columnDetail.ColumnSpaceVisible == ColumnSpaceVisible.SpaceOnly)
                {
                    sectionWidth += columnDetail.ColumnSpace;
                }
            }

            // The first columnWidth and columnSpace are recomputed below for both branches, so
            // only the later assignments reach the columns. (ColumnDetails.Count - 1) /
            // (selectedColumn + 1 - ColumnDetails.Count) is integer division with a divisor that
            // is zero for the last column (skipped there) and negative before it.
            int columnWidth = (selectedColumn + 1 == ColumnDetails.Count ? 0 : ((ColumnDetails.Count - 1) / (selectedColumn + 1 - ColumnDetails.Count)) * value) + ColumnDetails[0].ColumnWidth;
            int columnSpace = (sectionWidth - (columnWidth * ColumnDetails.Count)) / (ColumnDetails.Count - 1);

            // Left edge example: three columns 3000 wide with 500 spaces give sectionWidth 10000.
            // With selectedColumn 0 and value -300, columnWidth is 2 * -300 / (1 - 3) + 3000 =
            // 3300 and columnSpace is (10000 - 9900) / 2 = 50.
            if (left)
            {
                int columnCount = ColumnDetails.Count;
                int selIex = selectedColumn + 1;
                columnWidth = ((columnCount - 1) * value / (selIex - columnCount)) + ColumnDetails[0].ColumnWidth;
            }
            else
            {
                // Right edge example with the same columns and value 300 on column 0: columnWidth
                // is 3000 - 300 * 2 / 1 = 2400 and columnSpace is (10000 - 7200) / 2 = 1400.
                int columnCount = ColumnDetails.Count;
                int indexSel = selectedColumn + 1;
                columnWidth = ColumnDetails[0].ColumnWidth - (value * (columnCount - 1) / indexSel);
            }

            columnSpace = (sectionWidth - (columnWidth * ColumnDetails.Count)) / (ColumnDetails.Count - 1);
            // Widths below 720 are raised to 720 and the space is recomputed from that width. A
            // space that would go negative is set to 0, and the columns then no longer add up to
            // sectionWidth.
            if (columnWidth < 720)
            {
                columnWidth = 720;
                columnSpace = (sectionWidth - (columnWidth * ColumnDetails.Count)) / (ColumnDetails.Count - 1);
            }

            if (columnSpace < 0)
            {
                columnSpace = 0;
            }

            // The shared width is written to every column, and the shared space only to SpaceOnly
            // ones.
            foreach (IPageColumnDetails columnDetail in ColumnDetails)
            {
                columnDetail.ColumnWidth = columnWidth;
                if (columnDetail.ColumnSpaceVisible == ColumnSpaceVisible.SpaceOnly)
                {
                    columnDetail.ColumnSpace = columnSpace;
                }
            }
        }

        // Handle invalidation on property change.
        private static void Invalidate(DependencyObject d)
        {
            (d as HorizontalPixelRuler).InvalidateVisual();
        }

        // Metadata callback of dependency properties.
        private static void InvalidateOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // Invalidate node if property changed.
            if (!Equals(args.NewValue, args.OldValue))
            {
                // Values are compared with Equals, so setting an equal value again does not
                // redraw.
                Invalidate(d);
            }
        }

        // Metadata callback of list dependency properties.
        private static void InvalidateOnChangedList<T>(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // A null list and an empty list count as the same, so swapping one for the other does
            // not redraw. Otherwise the lists differ when their counts differ or when any pair at
            // the same position is not Equal.
            bool changed = false;

            IList<T> oldList = args.OldValue as IList<T>;
            IList<T> newList = args.NewValue as IList<T>;
            if (oldList == null)
            {
                changed = newList != null && newList.Count > 0;
            }
            else if (newList == null)
            {
                changed = oldList != null && oldList.Count > 0;
            }
            else
            {
                // both lists are not null - we should compare them
                if (oldList.Count != newList.Count)
                {
                    changed = true;
                }
                else
                {
                    // compare equal elements
                    for (int i = 0; i < oldList.Count; i++)
                    {
                        // Elements are compared with Equals, so for element types that compare by
                        // reference, any newly created object counts as a change.
                        if (!oldList[i].Equals(newList[i]))
                        {
                            changed = true;
                            break;
                        }
                    }
                }
            }

            if (changed)
            {
                Invalidate(d);
            }
        }

        /// <summary>
        /// After the usual redraw check, a tab thumb group longer than the new tab count is
        /// replaced with an empty list, which drops the hit areas of removed tabs. OnRender adds
        /// entries again as it draws each tab.
        /// </summary>
        private static void TabStopsListChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs args)
        {
            InvalidateOnChangedList<WordApp.Dialogs.TabStop>(d, args);

            HorizontalPixelRuler hr = d as HorizontalPixelRuler;
            if (hr != null && hr.ThumbItems != null)
            {
                int count = hr.TabStopsList == null ? 0 : hr.TabStopsList.Count;
                if (hr.ThumbItems[hr.TabThumbs].Count > count)
                {
                    hr.ThumbItems[hr.TabThumbs] = new List<ThumbItemData>(count);
                }
            }
        }

        /// <summary>
        /// Returns the distance from the page start to the start of a column, in column units:
        /// StartMargin plus the width and space of each earlier column. Convert.ToInt32 rounds the
        /// result to the nearest integer, with ties to even. With StartMargin 1440 and a first
        /// column 4320 wide with space 720, column 1 gives 6480.
        /// </summary>
        private int GetDistanceToColumnTw(int columnIndex)
        {
            double resultDistanceTw = this.StartMargin;
            for (int i = 0; i < columnIndex; i++)
            {
                resultDistanceTw += this.ColumnDetails[i].ColumnWidth +
                                    this.ColumnDetails[i].ColumnSpace;
            }

            return Convert.ToInt32(resultDistanceTw);
        }

        /// <summary>
        /// Flips a point if is a RTL then because it is a RTL paragraph.
        /// </summary>
        /// <param name="point">The point to flip.</param>
        /// <returns>The flipped point if paragrah is RTL or same point otherwise.</returns>
        private Point MirrorPointIfRightToLeft(Point point)
        {
            // In multi-column right-to-left layout, points are mirrored within the cursor column.
            // MirrorPoint receives the pixel start of that column, PageStart plus its converted
            // distance, and the column's pixel width; all other layouts use the base mirroring.
            if (this.HasMoreThanOneColumn && this.FlipRightToLeft)
            {
                var currentPageColumn = this.ColumnDetails[this.PageColumnSettings.CurrentCursorPageColumn];
                double width = TwipsToPixels(currentPageColumn.ColumnWidth);
                double center = this.PageStart + TwipsToPixels(this.GetDistanceToColumnTw(this.PageColumnSettings.CurrentCursorPageColumn));

                return MirrorPoint(point, center, width);
            }
            else
            {
                return base.MirrorPointIfRightToLeft(point);
            }
        }

        /// <summary>
        /// Change the alignment type if the document is RTL.
        /// </summary>
        /// <param name="alignment">Alignment type.</param>
        /// <returns>New alignment type.</returns>
        private TabElementAlignment FlipAlignment(TabElementAlignment alignment)
        {
            // In case of RTL documents: left tab alignment has to be converted to right alignment and vice versa
            if (this.FlipRightToLeft)
            {
                // Only left and right are swapped; center, decimal and bar tabs pass through
                // unchanged. This is applied to tabs added by a press and to the shape
                // DrawTabThumb draws.
                switch (alignment)
                {
                    case TabElementAlignment.JC_LEFT:
                        alignment = TabElementAlignment.JC_RIGHT;
                        break;
                    case TabElementAlignment.JC_RIGHT:
                        alignment = TabElementAlignment.JC_LEFT;
                        break;
                }
            }

            return alignment;
        }
    }
}
