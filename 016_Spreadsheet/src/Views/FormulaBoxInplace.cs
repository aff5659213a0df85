/*
 * Places a rich-text editor over a cell on a Canvas and sizes it to grow out of the cell's
 * rectangle, staying within the canvas area. Changes to BoundingBox or WrappedText run
 * UpdatePosition, which sets the minimum and maximum sizes from the cell and the viewport. Layout
 * then measures the document through GetFormattedText, widens the box up to MaxWidth and places it
 * by horizontal alignment and flow direction. App-wide GlobalControlEvents drive font commands on
 * a mapped text range, font reporting on selection, paste and end-of-edit capture, and a dialog
 * path answers font-format requests. The editor hides itself when another sheet is selected.
 */
using ExcelLibInterop;
using QuareFen.Telemetry;
using QuareFen.Wpf.Utils;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Spreadsheet.Views
{
    public class FormulaBoxInplace : FormulaBoxBase
    {
        /// <summary>
        /// Widest width reached in the current edit session, so the box does not shrink back while
        /// typing; it is reset to 0 whenever visibility changes.
        /// </summary>
        private double _maxReachedWidth;

        /// <summary>
        /// Cached copy of BoundingBox that the sizing code reads. It starts as Rect.Empty while the
        /// property's default is a zero-size rect, which is not empty, so positioning does nothing
        /// until BoundingBox is first set.
        /// </summary>
        private Rect _boundingBox = Rect.Empty;

        /// <summary>
        /// Cell rectangle in the coordinates of the parent Canvas, used as the anchor and minimum
        /// size of the editor; an empty rect parks the editor off-screen.
        /// </summary>
        public Rect BoundingBox
        {
            get { return (Rect)GetValue(BoundingBoxProperty); }
            set { SetValue(BoundingBoxProperty, value); }
        }

        /// <summary>
        /// Whether the cell wraps text; true limits MaxWidth to the cell width, and null is treated
        /// as false.
        /// </summary>
        public bool? WrappedText
        {
            get { return (bool?)GetValue(WrappedTextProperty); }
            set { SetValue(WrappedTextProperty, value); }
        }

        public static readonly DependencyProperty BoundingBoxProperty =
            DependencyProperty.Register(nameof(BoundingBox), typeof(Rect), typeof(FormulaBoxInplace), new FrameworkPropertyMetadata(new Rect(0, 0, 0, 0), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange, OnBoundingBoxPropertyChanged));

        public static readonly DependencyProperty WrappedTextProperty =
            DependencyProperty.Register(nameof(WrappedText), typeof(bool?), typeof(FormulaBoxInplace), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange, OnWrappedTextPropertyChanged));

        /// <summary>
        /// Subscribes to the static app-wide events, so every instance reacts to font, selection,
        /// paste and end-of-edit requests raised from elsewhere.
        /// </summary>
        public FormulaBoxInplace()
        {
            IsVisibleChanged += FormulaBoxInplace_IsVisibleChanged;
            GlobalControlEvents.PreFinishedCellEditing += GlobalControlEvents_PreFinishedCellEditing;
            GlobalControlEvents.FormulaBoxFontUpdate += GlobalControlEvents_FormulaBoxFontUpdate;
            GlobalControlEvents.FormulaBoxSelectionChanged += GlobalControlEvents_FormulaBoxSelectionChanged;
            GlobalControlEvents.FormulaBoxRequestFontFormatDialog += OnFormatDialog;
            GlobalControlEvents.FormulaBoxRequestPaste += GlobalControlEvents_FormulaBoxRequestPaste;
        }

        /// <summary>
        /// Forces _focused to true only for the duration of the paste, so DoPasteRtf behaves as if
        /// the editor had focus, then restores the previous value.
        /// </summary>
        private void GlobalControlEvents_FormulaBoxRequestPaste(object sender, FormulaBoxRequestPasteEventArgs e)
        {
            var last = _focused;
            _focused = true;
            DoPasteRtf(e);
            _focused = last;
        }

        private void GlobalControlEvents_FormulaBoxSelectionChanged(object sender, FormulaBoxSelectionChangedEventArgs e)
        {
            // When text is selected, the position moves one character into the selection, so the
            // font is read from the selected text: start 3 with length 2 gives position 4, while a
            // bare caret at 3 stays at 3.
            var pos = e.SelectionStart + ((e.SelectionLength > 0) ? 1 : 0);
            var range = MapStringPosToTextRange(pos);
            // A pending font set for newly typed text takes priority over the font found in the
            // document at that position; nothing is broadcast if neither gives a font.
            var font = GetFontForText() ?? GetFontAtPos(range);
            if (font != null)
            {
                GlobalControlEvents.OnFormulaBoxSelectedFontChanged(this, new FormulaBoxSelectedFontChangedEventArgs()
                {
                    Font = font
                });
            }
        }

        /// <summary>
        /// Applies one formatting command to the mapped range, remembers the resulting font through
        /// SetFontForText and then broadcasts it as the selected font. On failure it logs and
        /// rethrows, and nothing is broadcast.
        /// </summary>
        private void GlobalControlEvents_FormulaBoxFontUpdate(object sender, FormulaBoxFontUpdateEventArgs e)
        {
            // Opens a change block so that all property applications below are grouped into one
            // change.
            BeginChange();

            Font font;

            try
            {
                TextRange range = MapStringPosToTextRange(e.SelectionStart, e.SelectionLength);

                font = GetFontForText() ?? GetFontAtPos(range);

                switch (e.Operation)
                {
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleBold:
                        font.Bold = !(font.Bold ?? false);
                        range.ApplyPropertyValue(TextElement.FontWeightProperty, (bool)font.Bold ? FontWeights.Bold : FontWeights.Normal);
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleItalic:
                        font.Italic = !(font.Italic ?? false);
                        range.ApplyPropertyValue(TextElement.FontStyleProperty, (bool)font.Italic ? FontStyles.Italic : FontStyles.Normal);
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.IncreaseFontSize:
                        font.Size = ViewModelsFactory.FontFormatViewModel.GetNextFontSize(font.Size ?? 11.0);
                        // Font sizes are in points and are converted to device-independent pixels
                        // at the current zoom: 12 pt at Zoom 1.5 gives 1.5 × 12 × 96 / 72 = 24. A
                        // missing size is treated as 11 pt before stepping.
                        range.ApplyPropertyValue(TextElement.FontSizeProperty, font.Size.HasValue ? (double?)((Zoom * font.Size) * 96 / 72) : null);
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.DecreaseFontSize:
                        font.Size = ViewModelsFactory.FontFormatViewModel.GetPreviousFontSize(font.Size ?? 11.0);
                        range.ApplyPropertyValue(TextElement.FontSizeProperty, font.Size.HasValue ? (double?)(((Zoom * font.Size) * 96) / 72) : null);
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontColor:
                        font.Color = e.ColorValue;
                        range.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(font.Color.Value));
                        break;
                    // Single or single-accountant underline becomes none; any other kind, double
                    // included, becomes single. Strikethrough is re-added, because the whole
                    // decoration collection is replaced.
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleUnderline: //single->none;double->single
                        switch (font.UnderlineKind ?? EFontUnderline.xlFontUnderlineNone)
                        {
                            case EFontUnderline.xlFontUnderlineSingle:
                            case EFontUnderline.xlFontUnderlineSingleAccountant:
                                font.UnderlineKind = EFontUnderline.xlFontUnderlineNone;
                                break;
                            default:
                                font.UnderlineKind = EFontUnderline.xlFontUnderlineSingle;
                                break;
                        }
                        font.Underline = !(font.UnderlineKind == EFontUnderline.xlFontUnderlineNone);
                        TextDecorationCollection collection = new TextDecorationCollection();
                        // Only plain single underline gets a decoration here, since the toggle can
                        // only produce single or none.
                        if (font.UnderlineKind == EFontUnderline.xlFontUnderlineSingle)
                            collection.Add(System.Windows.TextDecorations.Underline);
                        if (font.Strikethrough == true)
                            collection.Add(System.Windows.TextDecorations.Strikethrough);
                        range.ApplyPropertyValue(Inline.TextDecorationsProperty, collection);
                        break;
                    // Double or double-accountant underline becomes none; anything else becomes
                    // double. A double underline is drawn as Underline plus Baseline decorations.
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleDoubleUnderline: //double->none;single->double
                        switch (font.UnderlineKind ?? EFontUnderline.xlFontUnderlineNone)
                        {
                            case EFontUnderline.xlFontUnderlineDouble:
                            case EFontUnderline.xlFontUnderlineDoubleAccountant:
                                font.UnderlineKind = EFontUnderline.xlFontUnderlineNone;
                                break;
                            default:
                                font.UnderlineKind = EFontUnderline.xlFontUnderlineDouble;
                                break;
                        }
                        font.Underline = !(font.UnderlineKind == EFontUnderline.xlFontUnderlineNone);
                        TextDecorationCollection td = new TextDecorationCollection();
                        if (font.UnderlineKind == EFontUnderline.xlFontUnderlineDouble)
                        {
                            td.Add(System.Windows.TextDecorations.Underline);
                            td.Add(System.Windows.TextDecorations.Baseline);
                        }
                        if (font.Strikethrough == true)
                            td.Add(System.Windows.TextDecorations.Strikethrough);
                        range.ApplyPropertyValue(Inline.TextDecorationsProperty, td);
                        break;
                    // Rebuilds the underline decorations from the current kind so they survive
                    // replacing the collection, then flips strikethrough; a null strikethrough
                    // counts as off.
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleStrikethrough:
                        var toggleUnderLine = (font.UnderlineKind ?? EFontUnderline.xlFontUnderlineNone);
                        TextDecorationCollection textDecorationCollection = new TextDecorationCollection();
                        switch(toggleUnderLine)
                        {
                            case EFontUnderline.xlFontUnderlineSingle:
                            case EFontUnderline.xlFontUnderlineSingleAccountant:
                                textDecorationCollection.Add(System.Windows.TextDecorations.Underline);
                                break;
                            case EFontUnderline.xlFontUnderlineDouble:
                            case EFontUnderline.xlFontUnderlineDoubleAccountant:
                                textDecorationCollection.Add(System.Windows.TextDecorations.Underline);
                                textDecorationCollection.Add(System.Windows.TextDecorations.Baseline);
                                break;
                            case EFontUnderline.xlFontUnderlineNone:
                                break;
                        }
                        font.Strikethrough = !(font.Strikethrough ?? false);
                        if (font.Strikethrough.Value == true)
                            textDecorationCollection.Add(System.Windows.TextDecorations.Strikethrough);
                        range.ApplyPropertyValue(Inline.TextDecorationsProperty, textDecorationCollection);
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleSuperscript:
                        // Superscript toggles back to baseline; any other alignment, including
                        // unset, becomes superscript. ApplyFontToTextRange applies the whole font.
                        font.VerticalAlign = ((font.VerticalAlign ?? 0) == EFontVertAlign.xlFontVertAlignSuperscript) ? EFontVertAlign.xlFontVertAlignBaseline : EFontVertAlign.xlFontVertAlignSuperscript;
                        ApplyFontToTextRange(range, font);
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleSubscript:
                        font.VerticalAlign = ((font.VerticalAlign ?? 0) == EFontVertAlign.xlFontVertAlignSubscript) ? EFontVertAlign.xlFontVertAlignBaseline : EFontVertAlign.xlFontVertAlignSubscript;
                        ApplyFontToTextRange(range, font);
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontFamily:
                        font.Name = e.StringValue;
                        range.ApplyPropertyValue(Inline.FontFamilyProperty, new FontFamily(font.Name));
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontSize:
                        font.Size = e.DoubleValue;
                        range.ApplyPropertyValue(TextElement.FontSizeProperty, font.Size.HasValue ? (double?)((Zoom * font.Size) * 96 / 72) : null);
                        break;
                    case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFont:
                        // Replaces the whole font with the one supplied in the event instead of
                        // changing one attribute.
                        font = e.FontValue;
                        ApplyFontToTextRange(range, font);
                        break;
                }

                SetFontForText(font);

                EndChange();
            }
            catch (Exception ex)
            {
                ChangeBlockLog.Exception(ex);
                throw;
            }
            GlobalControlEvents.OnFormulaBoxSelectedFontChanged(this, new FormulaBoxSelectedFontChangedEventArgs() { Font = font });
        }

        /// <summary>
        /// Clears the focus flag and stores the editor content as formatted text before the cell
        /// edit is committed.
        /// </summary>
        private void GlobalControlEvents_PreFinishedCellEditing(object sender, BooleanEventArgs args)
        {
            _focused = false;
            TextWithFormat = BuildRichTextFromControl();
        }

        private void FormulaBoxInplace_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each show or hide starts a fresh width history, so a new edit begins at the cell
            // size.
            _maxReachedWidth = 0;

            if ((bool)e.NewValue)
            {
                // Entering edit mode happens before positioning, using the edit mode held by the
                // formula box view model.
                StartEditing(ViewModelsFactory.FormulaBoxViewModel.EditMode);
                UpdatePosition();
            }
            else
            {
                ClearColors();
            }
        }

        /// <summary>
        /// Width of the document text plus one font size of padding converted with 96 / 72;
        /// FontSize 12 adds 16. The padding leaves room for the next character before the box
        /// widens.
        /// </summary>
        private Size MeasureString()
        {
            var formattedText = GetFormattedText(Document);

            var DPI = UIHelper.GetCurrentDPI();

            return new Size(formattedText.Width + FontSize * 96 / 72, formattedText.Height);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var sz = MeasureString();

            // Measures with the text width clamped to the range MinWidth..MaxWidth.
            constraint.Width = Math.Max(MinWidth, Math.Min(MaxWidth, sz.Width));

            sz = base.MeasureOverride(constraint);

            // If the clamped width differs from Width, Width is updated and another measure is
            // queued on the dispatcher, so the new width takes effect in a later layout pass.
            if (Width != constraint.Width)
            {
                Width = constraint.Width;

                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { InvalidateMeasure(); }));
            }

            _maxReachedWidth = Math.Min(constraint.Width, _maxReachedWidth);                     //when user adds text the maximum width shrinks at the end of text because of the format with letter spaces between each letter
            if (_maxReachedWidth > sz.Width) sz.Width = _maxReachedWidth;                        //on each new line we reset the width as we will WordWrap
            // Worked case: previous 120, constraint 150, measured 110 gives a width of 120; with a
            // constraint of 100 the remembered width drops to 100 first.
            _maxReachedWidth = sz.Width;

            // Moves the box on the canvas for the final width, because center and right alignment
            // shift the left edge as the box grows.
            SetPosition(sz);

            return sz;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var s = arrangeBounds;
            // Arranges with at least MinWidth, so the editor never arranges narrower than the
            // cell.
            s.Width = Math.Max(MinWidth, s.Width);

            var ret = base.ArrangeOverride(s);
            // An open functions popup is nudged by setting Placement to Relative and back, which
            // makes it recompute its position against the moved editor. It is hidden instead when
            // there is no cell rectangle.
            if (functionsPopup != null && functionsPopup.IsOpen)
            {
                if (!BoundingBox.IsEmpty)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        var old = functionsPopup.Placement;
                        functionsPopup.Placement = PlacementMode.Relative;
                        functionsPopup.Placement = old;
                    }));
                }
                else
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        functionsPopup.Visibility = Visibility.Hidden;
                    }));
                }
            }
            // The argument-hint popup gets the same placement nudge but is left as it is when the
            // rectangle is empty.
            if (functionArgsPopup != null && functionArgsPopup.IsOpen)
            {
                if (!BoundingBox.IsEmpty)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        var old = functionArgsPopup.Placement;
                        functionArgsPopup.Placement = PlacementMode.Relative;
                        functionArgsPopup.Placement = old;
                    }));
                }
            }
            return ret;
        }

        /// <summary>
        /// Computes the canvas left edge for a box of width w, clamped to MinWidth..MaxWidth. Left
        /// keeps the cell's left edge, Center splits the overflow evenly and Right grows leftwards.
        /// Example: cell at 100 with width 80 and editor width 120 gives 80 for Center and 60 for
        /// Right.
        /// </summary>
        private void SetPositionX(double w)
        {
            var width = Math.Min(Math.Max(MinWidth, w), MaxWidth);

            double l = BoundingBox.Left;

            var horizontalAlignement = HorizontalContentAlignment;

            // When this control's flow direction differs from its parent's (a missing parent
            // counts as left-to-right), Left and Right swap so the text grows away from the cell's
            // anchored side.
            if (((Parent as FrameworkElement)?.FlowDirection ?? FlowDirection.LeftToRight) != FlowDirection)                    // parent is rtl and we are ltr so we will invert logic
            {
                if (horizontalAlignement == HorizontalAlignment.Left)
                        horizontalAlignement = HorizontalAlignment.Right;
                    else
                if (horizontalAlignement == HorizontalAlignment.Right)
                        horizontalAlignement = HorizontalAlignment.Left;
            }


            if (horizontalAlignement == HorizontalAlignment.Center)
            {
                l = BoundingBox.Left + (BoundingBox.Width - width) / 2;
            }
            else if (horizontalAlignement == HorizontalAlignment.Right)
            {
                l = BoundingBox.Left + (BoundingBox.Width - width);
            }

            // The left edge never goes past the document's left limit, so growing leftwards stops
            // at that boundary.
            l = Math.Max(l, ViewModelsFactory.DocumentViewModel.LeftConstraint);

            Canvas.SetLeft(this, l);
        }

        private void SetPosition(Size ret)
        {
            // Positioning is skipped while there is no cell rectangle; the top always lines up
            // with the cell's top.
            if (!BoundingBox.IsEmpty)
            {
                SetPositionX(ret.Width);
                Canvas.SetTop(this, BoundingBox.Top);
            }
        }

        /// <summary>
        /// With a cell rectangle, the explicit size is cleared to auto and the minimum set to the
        /// cell size minus 1 (at least 1). The maximums then come from the viewport, and the editor
        /// starts at cell width and is placed and shown with its popups enabled. Without a
        /// rectangle, the editor shrinks to 1×1 at (-2, -2) and the function popups are blocked.
        /// </summary>
        protected override void UpdatePosition()
        {
            if (!_boundingBox.IsEmpty)
            {
                Width = double.NaN;
                Height = double.NaN;
                MinWidth = Math.Max(1.0, _boundingBox.Width - 1);     //need for when the cell at c1 = 123456 and  c3=a (a is 1 letter) and we press backspace inside c1
                MinHeight = Math.Max(1.0, _boundingBox.Height - 1);

                // Must run after MinWidth is set, because the wrapped and clamped maximum widths
                // are derived from it.
                CalcMaxSizes();
                Width = MinWidth;

                bool isMerged = ViewModelsFactory.SelectionViewModel.HasMerged;
                SetPosition(BoundingBox.Size);
                RefreshValidationValuesPopup();
                BlockFunctionsPopup(false);
                BlockFunctionsArgsPopup(false);

            }
            else
            {
                Canvas.SetLeft(this, -2.0);
                Canvas.SetTop(this, -2.0);

                MinWidth = 1.0;                                        //sets the correct formulabox behavior when cell is deleted with CTRL+- but sets HEIGHT to 1.0
                MinHeight = 1.0;
                Width = 1.0;
                Height = 1.0;
                BlockFunctionsPopup(true);
                BlockFunctionsArgsPopup(true);
                RefreshValidationValuesPopup();
            }
        }

        /// <summary>
        /// Keeps the validation list aligned with the cell even when the editor has shifted left
        /// for center or right alignment, by offsetting by the gap between the cell's left edge and
        /// the editor's left. An unset Canvas.Left counts as 0.
        /// </summary>
        protected override void UpdateValidationValuesPopupPlacement()
        {
            if (validationValuesPopup == null)
            {
                return;
            }

            var left = Canvas.GetLeft(this);

            if (double.IsNaN(left))
            {
                left = 0.0;
            }

            validationValuesPopup.HorizontalOffset = _boundingBox.Left - left;
            validationValuesPopup.VerticalOffset = 0.0;
            // The popup is as wide as the cell, with a floor of 1 for an empty or zero-width
            // rectangle.
            SetValidationValuesPopupWidth(Math.Max(_boundingBox.Width, 1.0));
        }

        /// <summary>
        /// Validation values can only be shown while the editor is anchored to a cell.
        /// </summary>
        protected override bool CanShowValidationValuesPopup()
        {
            return !_boundingBox.IsEmpty;
        }

        /// <summary>
        /// Does nothing when there is no ancestor Canvas. MaxHeight reaches from the cell's top to
        /// the canvas bottom, and MaxWidth depends on wrapping and alignment. Negative results
        /// become 0.
        /// </summary>
        private void CalcMaxSizes()                                                                 // calc sizes based on viewport
        {
            var canvas = this.FindParent<Canvas>(false);

            if (canvas != null)
            {
                bool wraped = ViewModelsFactory.AlignmentFormatViewModel.Wrap;

                double maxHeight = canvas.ActualHeight - _boundingBox.Top;
                double maxWidth = 0;

                

                // Wrapped text never widens beyond the cell; it grows downwards instead.
                if (WrappedText ?? false)
                {
                    maxWidth = MinWidth;
                }
                else
                {
                    switch (HorizontalContentAlignment)
                    {
                        case HorizontalAlignment.Left:
                            maxWidth = canvas.ActualWidth - _boundingBox.Left;
                            break;
                        case HorizontalAlignment.Center:
                            // Centered text grows on both sides, so the width is twice the smaller
                            // room to either side: center 300, left limit 50 and canvas width 1000
                            // give 2 × min(250, 700) = 500.
                            maxWidth = 2 * Math.Min(_boundingBox.Left + BoundingBox.Width / 2 - ViewModelsFactory.DocumentViewModel.LeftConstraint, canvas.ActualWidth - (_boundingBox.Left + BoundingBox.Width / 2));
                            break;
                        case HorizontalAlignment.Right:
                            // Right-aligned text grows leftwards, from the cell's right edge back
                            // to the document's left limit.
                            maxWidth = _boundingBox.Left + BoundingBox.Width - ViewModelsFactory.DocumentViewModel.LeftConstraint;
                            break;
                    }

                    // Alignments not listed, such as Stretch, leave 0 here and fall back to the
                    // cell width.
                    maxWidth = Math.Max(maxWidth, MinWidth);
                }

                MaxHeight = maxHeight > 0 ? maxHeight : 0;
                MaxWidth = maxWidth > 0 ? maxWidth : 0;
            }
        }

        /// <summary>
        /// The field is updated before UpdatePosition because UpdatePosition reads _boundingBox,
        /// not the property.
        /// </summary>
        private static void OnBoundingBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FormulaBoxInplace)._boundingBox = (Rect)e.NewValue;
            (d as FormulaBoxInplace).UpdatePosition();
            var oldRect = (Rect)e.OldValue;
        }

        private static void OnWrappedTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FormulaBoxInplace).UpdatePosition();
        }

        /// <summary>
        /// Arrow keys not handled by the base class go to previewArrows.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (!e.Handled)
            {
                if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
                {
                    previewArrows(e);
                }
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
        }

        protected override bool NeedRemappingColorsForThemes()
        {
            return true;
        }

        /// <summary>
        /// If the selected sheet is no longer the one the edit started on, focus is handed to the
        /// top formula box when this editor had it. The in-place editor is then hidden, unfocused
        /// and detached; otherwise it stays visible.
        /// </summary>
        protected override void UpdateOnSheetChange()
        {
            if (_initialSheet != ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name)
            {
                if (_focused)
                {
                    GlobalControlEvents.OnTopFormulaBoxShouldTakeFocus(this, EventArgs.Empty);
                }
                ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = false;
                _focused = false;
                DetachFromUI();
            }
            else
            {
                ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = true;
            }
            base.UpdateOnSheetChange();
        }
        /// <summary>
        /// Incoming formatted text replaces the rich content directly.
        /// </summary>
        internal override void TryToUpdateText(TextWithFormat text)
        {
            UpdateRichControlText(text);
        }

        /// <summary>
        /// The document is walked in order, yielding each Run where its element starts and each
        /// Paragraph where it ends (its line break follows its text), so the order matches the
        /// character order of the document's text.
        /// </summary>
        private IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
        {
            TextPointer position = doc.ContentStart;
            // GetNextContextPosition returns null past the end, which also ends the walk.
            while (position != null && position.CompareTo(doc.ContentEnd) <= 0)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementStart)
                {
                    Run run = position.GetAdjacentElement(LogicalDirection.Forward) as Run;
                    if (run != null)
                    {
                        yield return run;
                    }
                }
                else if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd)
                {
                    // At an element end, Parent is the element being closed, so only paragraph
                    // ends are yielded; run ends and paragraph starts are skipped.
                    Paragraph paragraph = position.Parent as Paragraph;
                    if (paragraph != null)
                    {
                        yield return paragraph;
                    }
                }

                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }
        }

        /// <summary>
        /// Builds the whole plain text with the document's default typeface, then overrides each
        /// run's character range with that run's own font, size, brush, stretch and decorations,
        /// giving the width and height that MeasureString needs. Throws ArgumentNullException for a
        /// null document.
        /// </summary>
        public FormattedText GetFormattedText(FlowDocument doc)
        {
            if (doc == null)
                throw new ArgumentNullException("doc");
            string text = new TextRange(doc.ContentStart, doc.ContentEnd).Text;
            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, doc.FlowDirection, new System.Windows.Media.Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch), doc.FontSize, doc.Foreground, QuareFen.Wpf.Utils.UIHelper.GetDPI(true));
            int position = 0;

            try
            {
                foreach (TextElement e in GetRunsAndParagraphs(doc))
                {
                    Run run = e as Run;
                    if (run != null)
                    {
                        int runlength = run.Text.Length;
                        formattedText.SetFontFamily(run.FontFamily, position, runlength);
                        formattedText.SetFontStyle(run.FontStyle, position, runlength);
                        formattedText.SetFontWeight(run.FontWeight, position, runlength);
                        formattedText.SetFontSize(run.FontSize, position, runlength);
                        formattedText.SetForegroundBrush(run.Foreground, position, runlength);
                        formattedText.SetFontStretch(run.FontStretch, position, runlength);
                        formattedText.SetTextDecorations(run.TextDecorations, position, runlength);
                        // The character offset advances by each run's length and by the newline
                        // length at each paragraph end, matching TextRange.Text: a run "ab" covers
                        // 0–2, and after its paragraph a next run starts at 2 plus the newline
                        // length.
                        position += runlength;
                    }
                    else
                    {
                        position += System.Environment.NewLine.Length;
                    }
                }
            }
            catch (Exception ex)
            {
                // If applying a range throws, a telemetry event is sent holding the full text
                // under key "-1" and each run's length under "0", "1" and so on. The text is
                // returned with whatever formatting was applied before the error.
                Dictionary<string, object> dict = new Dictionary<string, object>();
                {
                    int count = -1;                                         //for visible copy of all texts 
                    dict.Add((count++).ToString(), formattedText.Text);

                    foreach (TextElement e in GetRunsAndParagraphs(doc))
                    {
                        Run run = e as Run;
                        if (run != null)
                        {
                            int runlength = run.Text.Length;
                            dict.Add((count++).ToString(), runlength.ToString());
                        }
                        else
                        {
                            position += System.Environment.NewLine.Length;
                        }
                    }
                }
                MsTelemetry.SendEvent("quarefen.Windows.Sheets.GetFormattedTextCrash", dict);
            }

            return formattedText;
        }

        /// <summary>
        /// Opens a modal font dialog on a Format model seeded with the font at the requested
        /// selection; on OK, model.Font as left by the dialog is handed back through args.Font.
        /// </summary>
        private void OnFormatDialog(object sender, FormulaBoxRequestFontFormatDialogEventArgs args)
        {
            StandaloneFontFormatDialog dialog = new StandaloneFontFormatDialog();


            Format model = new Format()
            {
                Font = GetFontAtPos(MapStringPosToTextRange(args.SelectionStart, args.SelectionLength)),
            };

            FontControlViewModel viewModel = new FontControlViewModel(model);

            dialog.DataContext = viewModel;

            if (dialog.ShowDialog() == true)
            {
                var e = new FormulaBoxFontUpdateEventArgs(FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFont,
                    args.SelectionStart, args.SelectionLength);

                args.Font = model.Font;
            }
        }
    }
}
