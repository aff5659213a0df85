/*
 * Lays out the visual parts of one schedule occurrence: a background, a background mask, a status
 * indicator strip, a text-and-icons control and two resize thumbs. A selection decorator is added
 * while IsSelected is true, and a TextBox is added while DisplayMode is not Default. The permanent
 * children are created once in OnFirstMeasure, which then raises ChildControlsCreated.
 * MeasureOverride and ArrangeOverride use those children without null checks, so they depend on
 * OnFirstMeasure having run first. ContainerType sets the orientation: in months views the thumbs
 * sit on the left and right edges, and otherwise on the top and bottom, where the status indicator
 * can also be shortened and offset by two ratio properties.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using QuareFen;
using QuareFen.Diagnostics;
using OfficeSuite.Organizer.Common;
using Binding = System.Windows.Data.Binding;
using Cursors = System.Windows.Input.Cursors;
using FrameworkElement = System.Windows.FrameworkElement;
using Panel = System.Windows.Controls.Panel;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    public class OccurrenceContainerPanel : ScheduleViewPanel
    {
        #region WPF Properties

        /// <summary>
        /// Changing the mode re-runs measure and arrange, because MeasureTextAndIconsControls and
        /// ArrangeTextAndIconsControls switch between the text-and-icons control and the TextBox
        /// according to this value.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof(OccurrenceDisplayMode),
            typeof(OccurrenceContainerPanel), new FrameworkPropertyMetadata(OccurrenceDisplayMode.Default,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, DisplayModeChanged));

        public OccurrenceDisplayMode DisplayMode
        {
            get => (OccurrenceDisplayMode) GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }

        private static void DisplayModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (OccurrenceContainerPanel) d;
            panel.OnDisplayModeChanged();
        }

        /// <summary>
        /// Going back to Default removes the edit TextBox and drops the reference to it. Any other
        /// value creates a new TextBox, adds it, gives it keyboard focus and positions the caret
        /// later through the dispatcher.
        /// </summary>
        private void OnDisplayModeChanged()
        {
            if (DisplayMode == OccurrenceDisplayMode.Default)
            {
                Children.Remove(textBox);
                textBox = null;
            }
            else
            {
                textBox = CreateTextBox();
                Children.Add(textBox);
                Keyboard.Focus(textBox);
                // The caret is placed in a deferred callback at Render priority rather than at
                // once, so the hit test against the mouse runs after this change handler has
                // returned and the new box has been added.
                Dispatcher.InvokeAsync(() =>
                {
                    // The mode may have gone back to Default before this callback runs, which sets
                    // textBox to null, so the caret is only touched while a box still exists.
                    if (textBox != null)
                    {
                        // int.MaxValue is the "caret at the end" request used when the mouse
                        // position is not wanted.
                        var newCaretIndex = int.MaxValue;

                        // SetCaretIndexToMousePosition is set to true just before switching to edit mode. We'll change the caret position based on mouse location.
                        if (SetCaretIndexToMousePosition)
                        {
                            newCaretIndex = textBox.GetCharacterIndexFromPoint(Mouse.GetPosition(textBox), snapToText: true);
                            
                            // With Snap2Text set to True, when caret index selected is at the beginning it sets it to 0. This results in the caret being set before the character clicked.
                            // To cover for this case we artificially increase the index except when the resulted value was 0
                            if (newCaretIndex > 0)
                            {
                                // For example, a click that snaps to character index 3 gives a
                                // caret index of 4, which puts the caret after the clicked
                                // character. A result of 0 is left unchanged.
                                newCaretIndex++;                                
                            }                            
                        }

                        // set the caret in the end when not starting based on mouse position
                        textBox.CaretIndex = Math.Max(0, newCaretIndex);
                    }

                    // The flag is cleared on every run, even when the box is gone, so it applies
                    // to one switch into edit mode only.
                    SetCaretIndexToMousePosition = false;
                }, DispatcherPriority.Render);
            }
        }

        public static readonly DependencyProperty OccurrenceProperty = DependencyProperty.Register("Occurrence",
            typeof(Occurrence), typeof(OccurrenceContainerPanel), new PropertyMetadata(null));

        public Occurrence Occurrence
        {
            get => (Occurrence) GetValue(OccurrenceProperty);
            set => SetValue(OccurrenceProperty, value);
        }

        public static readonly DependencyProperty IsInDragModeProperty = DependencyProperty.Register("IsInDragMode", typeof(bool),
            typeof(OccurrenceContainerPanel), new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, IsOnDragModePropertyChanged));

        public bool IsInDragMode
        {
            get => (bool) GetValue(IsInDragModeProperty);
            set => SetValue(IsInDragModeProperty, value);
        }

        private static void IsOnDragModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var occurrenceContainer = (OccurrenceContainerPanel) d;
            occurrenceContainer.OnIsOnDragModeChanged();
        }

        private void OnIsOnDragModeChanged()
        {
        }

        /// <summary>
        /// This is a fraction of the indicator's available height. It is only used by
        /// ArrangeStatusIndicator when the view is not a months view.
        /// </summary>
        public static readonly DependencyProperty StatusIndicatorHeightRatioProperty = DependencyProperty.Register("StatusIndicatorHeightRatio",
            typeof(double), typeof(OccurrenceContainerPanel), new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public double StatusIndicatorHeightRatio
        {
            get => (double) GetValue(StatusIndicatorHeightRatioProperty);
            set => SetValue(StatusIndicatorHeightRatioProperty, value);
        }

        /// <summary>
        /// This is a fraction of the indicator's available height, used as a downward offset. It is
        /// only used by ArrangeStatusIndicator when the view is not a months view.
        /// </summary>
        public static readonly DependencyProperty StatusIndicatorTopOffsetRatioProperty = DependencyProperty.Register("StatusIndicatorTopOffsetRatio",
            typeof(double), typeof(OccurrenceContainerPanel), new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public double StatusIndicatorTopOffsetRatio
        {
            get => (double) GetValue(StatusIndicatorTopOffsetRatioProperty);
            set => SetValue(StatusIndicatorTopOffsetRatioProperty, value);
        }

        /// <summary>
        /// The months or non-months distinction from IsMonthsView() drives the margin, the thumb
        /// orientation, the cursors and the status indicator sizing throughout this panel.
        /// </summary>
        public static readonly DependencyProperty ContainerTypeProperty = DependencyProperty.Register("ContainerType",
            typeof(AppointmentsContainerType), typeof(OccurrenceContainerPanel), new PropertyMetadata(AppointmentsContainerType.FullMonthsView, ContainerTypePropertyChanged));

        public AppointmentsContainerType ContainerType
        {
            get => (AppointmentsContainerType) GetValue(ContainerTypeProperty);
            set => SetValue(ContainerTypeProperty, value);
        }

        /// <summary>
        /// Months views get a one-unit bottom margin in addition to the left one. Other views get
        /// only the left margin.
        /// </summary>
        private static void ContainerTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((OccurrenceContainerPanel) d).Margin = ((AppointmentsContainerType) e.NewValue).IsMonthsView() ? horizontalMargin : verticalMargin;
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool),
            typeof(OccurrenceContainerPanel), new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, OnIsSelectedPropertyChanged));

        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// The decorator is created lazily on selection and discarded on deselection. Both helpers
        /// tolerate repeated calls.
        /// </summary>
        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as OccurrenceContainerPanel;

            if (control != null)
            {
                if ((bool) e.NewValue)
                {
                    control.ShowIsSelectedDecorator();
                }
                else
                {
                    control.HideIsSelectedDecorator();
                }
            }
        }        

        #endregion

        /// <summary>
        /// This returns null until OnFirstMeasure has created the thumbs. ChildControlsCreated
        /// marks the point from which it is set.
        /// </summary>
        internal Border ResizeStartThumb => resizeStartThumb;

        internal Border ResizeEndThumb => resizeEndThumb;

        private OccurrenceContainerTextAndIcons occurrenceContainerTextAndIcons;
        private OccurrenceIsSelectedDecorator occurrenceIsSelectedDecorator;        
        private TextBox textBox;
        private Border background;
        private Border backgroundMask;
        private Border resizeStartThumb;
        private Border resizeEndThumb;
        private Border statusIndicator;        
        /// <summary>
        /// Thumb thickness in device-independent units. ArrangeOverride snaps it to device pixels
        /// before use.
        /// </summary>
        private const int ThumbSize = 5;

        private static Thickness horizontalMargin = new Thickness(1, 0, 0, 1);
        private static Thickness verticalMargin = new Thickness(1, 0, 0, 0);

        internal TextBox TextBox => textBox;

        /// <summary>
        /// This is set by other code just before DisplayMode leaves Default. The deferred caret
        /// callback in OnDisplayModeChanged reads it and then resets it.
        /// </summary>
        internal bool SetCaretIndexToMousePosition { get; set; }

        /// <summary>
        /// Raised once, at the end of OnFirstMeasure, after all permanent children exist and have
        /// been added.
        /// </summary>
        internal event EventHandler<EventArgs> ChildControlsCreated;
        
        private readonly VisibilityToBoolConverter visibilityToBoolConverter = new VisibilityToBoolConverter();

        private double statusIndicatorMargin = 1;

        public OccurrenceContainerPanel(OccurrenceContainer occurrenceControl)
        {
            Margin = horizontalMargin;
        }

        private void ShowIsSelectedDecorator()
        {
            // The null check keeps a second show call from adding a duplicate decorator.
            if(occurrenceIsSelectedDecorator == null)
            {
                occurrenceIsSelectedDecorator = CreateOccurrenceIsSelectedDecorator();
                Children.Add(occurrenceIsSelectedDecorator);
            }
        }

        private void HideIsSelectedDecorator()
        {
            if (occurrenceIsSelectedDecorator != null)
            {
                Children.Remove(occurrenceIsSelectedDecorator);
                occurrenceIsSelectedDecorator = null;
            }
        }

        /// <summary>
        /// The decorator sits at Z index 1000, above the edit TextBox at 100. Its resize flags
        /// follow the thumbs' Visibility through the converter, so a Hidden or Collapsed thumb
        /// reports that resizing is not allowed. The bindings take the thumb fields as they are
        /// when this runs, so the thumbs need to exist by then.
        /// </summary>
        private OccurrenceIsSelectedDecorator CreateOccurrenceIsSelectedDecorator()
        {
            var occurrenceIsSelectedDecorator = new OccurrenceIsSelectedDecorator();
            Panel.SetZIndex(occurrenceIsSelectedDecorator, 1000);

            var bindingToDisplayMode = new Binding() {Source = this, Path = new PropertyPath(DisplayModeProperty), Mode = BindingMode.OneWay};
            BindingOperations.SetBinding(occurrenceIsSelectedDecorator, OccurrenceIsSelectedDecorator.DisplayModeProperty, bindingToDisplayMode);

            var bindingToCanResizeStart = new Binding() {Source = resizeStartThumb, Path = new PropertyPath(VisibilityProperty), Converter = visibilityToBoolConverter, Mode = BindingMode.OneWay};
            BindingOperations.SetBinding(occurrenceIsSelectedDecorator, OccurrenceIsSelectedDecorator.CanResizeStartProperty, bindingToCanResizeStart);

            var bindingToCanResizeEnd = new Binding() {Source = resizeEndThumb, Path = new PropertyPath(VisibilityProperty), Converter = visibilityToBoolConverter, Mode = BindingMode.OneWay};
            BindingOperations.SetBinding(occurrenceIsSelectedDecorator, OccurrenceIsSelectedDecorator.CanResizeEndProperty, bindingToCanResizeEnd);

            var bindingToContainerType = new Binding() {Source = this, Path = new PropertyPath(ContainerTypeProperty), Mode = BindingMode.OneWay};
            BindingOperations.SetBinding(occurrenceIsSelectedDecorator, OccurrenceIsSelectedDecorator.ContainerTypeProperty, bindingToContainerType);

            return occurrenceIsSelectedDecorator;
        }

        private TextBox CreateTextBox()
        {
            var textBox = new TextBox
            {
                Style = (Style) FindResource("OccurrenceTextBoxStyle"),
            };

            // Z index 100 keeps the edit box above the permanent children, which all use the
            // default index.
            Panel.SetZIndex(textBox, 100);

            return textBox;
        }

        /// <summary>
        /// The Occurrence and ContainerType values are passed to the text-and-icons control through
        /// one-way bindings, so later changes here are forwarded to it automatically.
        /// </summary>
        private OccurrenceContainerTextAndIcons CreateContainerTextAndIcons()
        {
            var containerTextAndIcons = new OccurrenceContainerTextAndIcons();

            var bindingToOccurrence = new Binding()
            {
                Source = this,
                Path = new PropertyPath(OccurrenceProperty),
                Mode = BindingMode.OneWay
            };

            containerTextAndIcons.SetBinding(OccurrenceContainerTextAndIcons.OccurrenceProperty, bindingToOccurrence);

            var bindingToContainerType = new Binding()
            {
                Source = this,
                Path = new PropertyPath(ContainerTypeProperty),
                Mode = BindingMode.OneWay
            };

            containerTextAndIcons.SetBinding(OccurrenceContainerTextAndIcons.ContainerTypeProperty, bindingToContainerType);

            return containerTextAndIcons;
        }
        
        protected override void OnFirstMeasure()
        {
            base.OnFirstMeasure();
            
            // ArrangeResizeThumbs and the selection decorator's bindings need these Border
            // instances, and MeasureOverride uses them on every pass.
            occurrenceContainerTextAndIcons = CreateContainerTextAndIcons();
            background = new Border {Style = (Style) FindResource("OccurrenceBackgroundStyle")};
            backgroundMask = new Border {Style = (Style) FindResource("OccurrenceBackgroundMaskStyle")};
            statusIndicator = new Border {Style = (Style) FindResource("OccurrenceStatusIndicatorStyle")};
            resizeStartThumb = new Border {Style = (Style) FindResource("OccurrenceResizeThumbStartStyle")};
            resizeEndThumb = new Border {Style = (Style) FindResource("OccurrenceResizeThumbEndStyle")};

            SetThumbProperties(resizeStartThumb);
            SetThumbProperties(resizeEndThumb);
            
            // Children with equal Z index draw in the order they are added. The background
            // therefore sits at the bottom, the mask and status indicator above it, then the text,
            // and the thumbs on top.
            Children.Add(background);
            Children.Add(backgroundMask);
            Children.Add(statusIndicator);
            Children.Add(occurrenceContainerTextAndIcons);
            Children.Add(resizeStartThumb);
            Children.Add(resizeEndThumb);  
            
            ChildControlsCreated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The status indicator is measured before the text so that its desired width can be taken
        /// off the text's available width. The desired height comes from the text-and-icons control
        /// alone, while the width is whatever was offered.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            MeasureResizeThumbs(availableSize);
            background.Measure(availableSize);
            backgroundMask.Measure(availableSize);
            statusIndicator.Measure(availableSize);
            MeasureIsSelectedDecorator(availableSize);

            var availableSizeForStatusIndicator = new Size(availableSize.Width - statusIndicator.DesiredSize.Width, availableSize.Height);
            MeasureTextAndIconsControls(availableSizeForStatusIndicator);

            var desiredSize = new Size(availableSize.Width, occurrenceContainerTextAndIcons.DesiredSize.Height);
            return desiredSize;
        }

        private void MeasureIsSelectedDecorator(Size availableSize)
        {
            if(occurrenceIsSelectedDecorator != null)
            {
                occurrenceIsSelectedDecorator.Measure(availableSize);
            }
        }

        private void MeasureTextAndIconsControls(Size availableSize)
        {
            // In a non-Default mode the text-and-icons control is Hidden rather than Collapsed and
            // is still measured. That keeps its height, which MeasureOverride returns, and so the
            // panel does not change height when editing starts.
            if(DisplayMode == OccurrenceDisplayMode.Default)
            {
                occurrenceContainerTextAndIcons.Visibility = Visibility.Visible;
            }
            else
            {
                occurrenceContainerTextAndIcons.Visibility = Visibility.Hidden;
                // This depends on OnDisplayModeChanged having created textBox whenever DisplayMode
                // is not Default.
                textBox.Measure(availableSize);
            }            
            occurrenceContainerTextAndIcons.Measure(availableSize);            
        }

        private void MeasureResizeThumbs(Size availableSize)
        {
            // Thumb size, cursor and stretch are reapplied on every measure because ContainerType
            // may have changed since the thumbs were created. SetThumbProperties sets the stretch
            // on one axis, and the code below sets the edge alignment on the other.
            SetThumbProperties(resizeStartThumb);
            SetThumbProperties(resizeEndThumb);

            if (ContainerType.IsMonthsView())
            {
                resizeStartThumb.HorizontalAlignment = HorizontalAlignment.Left;
                resizeEndThumb.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                resizeStartThumb.VerticalAlignment = VerticalAlignment.Top;
                resizeEndThumb.VerticalAlignment = VerticalAlignment.Bottom;
            }

            resizeStartThumb.Measure(availableSize);
            resizeEndThumb.Measure(availableSize);
        }

        private void ArrangeResizeThumbs(Size finalSize, double thumbSizeSnappedOnPixel)
        {
            if (ContainerType.IsMonthsView())
            {
                // In a months view the thumbs are vertical strips at each side. For example, with
                // a width of 100 and a thumb of 5, the start thumb covers x 0 to 5 and the end
                // thumb covers x 95 to 100, both at full height.
                resizeStartThumb.Arrange(new Rect(new Size(thumbSizeSnappedOnPixel, finalSize.Height)));
                resizeEndThumb.Arrange(new Rect(finalSize.Width - thumbSizeSnappedOnPixel, 0, thumbSizeSnappedOnPixel, finalSize.Height));
            }
            else
            {
                // In other views the thumbs are horizontal strips across the full width, at the
                // top and at the bottom edge.
                resizeStartThumb.Arrange(new Rect(new Size(finalSize.Width, thumbSizeSnappedOnPixel)));
                resizeEndThumb.Arrange(new Rect(0, finalSize.Height - thumbSizeSnappedOnPixel, finalSize.Width, thumbSizeSnappedOnPixel));
            }            
        }

        private Size ArrangeStatusIndicator(Size finalSize, double statusIndicatorMarginSnappedOnPixel)
        {
            // The available height leaves a snapped margin above and below. For example, a final
            // height of 60 with a margin of 1 leaves 58.
            var height = finalSize.Height - 2 * statusIndicatorMarginSnappedOnPixel;;
            var topOffset = 0.0;

            // Outside months views, the offset is clamped to the range 0 to (maxHeight -
            // minHeight), and the height is clamped to the range minHeight to maxHeight. For
            // example, with 58 available, a top ratio of 0.5 and a height ratio of 0.25, the
            // offset is 29 and the height is 14.5, each before snapping. With both ratios at their
            // default of 0, the result is a minimum-height bar at the top.
            if(ContainerType.IsMonthsView() == false && (StatusIndicatorTopOffsetRatio < 1 || StatusIndicatorHeightRatio < 1))
            {
                var maxHeight = height;
                var minHeight = DevicePixelSnap.SnapValue(3);

                topOffset = DevicePixelSnap.SnapValue(Math.Min(maxHeight - minHeight, Math.Max(0, height * StatusIndicatorTopOffsetRatio)));
                height = DevicePixelSnap.SnapValue(Math.Min(maxHeight, Math.Max(minHeight, height * StatusIndicatorHeightRatio)));
            }

            DebugHelper.AssertWithoutMessage(DoubleUtil.LessThanOrClose(topOffset + height, finalSize.Height - 2 * statusIndicatorMarginSnappedOnPixel));

            var desiredSize = new Size(statusIndicator.DesiredSize.Width, height);
            // The indicator is inset by the margin on the left and top, and then moved down by the
            // computed offset.
            var arrangeRect = new Rect(statusIndicatorMarginSnappedOnPixel, statusIndicatorMarginSnappedOnPixel + topOffset, desiredSize.Width, desiredSize.Height);
            statusIndicator.Arrange(arrangeRect);

            return desiredSize;
        }
        
        /// <summary>
        /// Margin and thumb size are snapped to device pixels once per arrange and passed down, so
        /// every child uses the same snapped values.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var statusIndicatorMarginSnappedOnPixel = DevicePixelSnap.SnapValue(statusIndicatorMargin);
            var thumbSizeSnappedOnPixel = DevicePixelSnap.SnapValue(ThumbSize);
            
            var rect = new Rect(new Point(0, 0), finalSize);
            background.Arrange(rect);
            backgroundMask.Arrange(rect);

            var statusIndicatorSize = ArrangeStatusIndicator(finalSize, statusIndicatorMarginSnappedOnPixel);

            // The text area starts to the right of the status indicator and spans the full height
            // of the panel.
            var textsAndIconsRect = new Rect(statusIndicatorSize.Width, 0, Math.Max(0, finalSize.Width - statusIndicator.Width), finalSize.Height);
            ArrangeTextAndIconsControls(textsAndIconsRect);

            ArrangeResizeThumbs(finalSize, thumbSizeSnappedOnPixel);
            ArrangeIsSelectedDecorator(finalSize);

            return finalSize;
        }

        private void ArrangeIsSelectedDecorator(Size finalSize)
        {
            if(occurrenceIsSelectedDecorator != null)
            {
                occurrenceIsSelectedDecorator.Arrange(new Rect(new Point(0, 0), finalSize));
            }
        }

        private void ArrangeTextAndIconsControls(Rect arrangeRect)
        {
            // The TextBox is only arranged in Edit mode. The text-and-icons control is always
            // arranged, even while Hidden, so that its layout stays current for when it becomes
            // visible again.
            if(DisplayMode == OccurrenceDisplayMode.Edit)
            {
                textBox?.Arrange(arrangeRect);
            }            
            occurrenceContainerTextAndIcons.Arrange(arrangeRect);
        }

        private void SetThumbProperties(Border thumb)
        {
            // In a months view the thumb is a fixed-width strip that stretches vertically and
            // shows a west-east resize cursor. Otherwise it is a fixed-height strip that stretches
            // horizontally and shows a north-south cursor. NaN clears the other dimension so that
            // the stretch can take effect.
            if(ContainerType.IsMonthsView())
            {
                thumb.Height = Double.NaN;
                thumb.Width = ThumbSize;
                thumb.VerticalAlignment = VerticalAlignment.Stretch;
                thumb.Cursor = Cursors.SizeWE;
            }
            else
            {
                thumb.Width = Double.NaN;
                thumb.Height = ThumbSize;
                thumb.HorizontalAlignment = HorizontalAlignment.Stretch;
                thumb.Cursor = Cursors.SizeNS;    
            }
        }

        #region Inner classes

        private class VisibilityToBoolConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only Visibility.Visible maps to true. Hidden, Collapsed and any value that is
                // not a Visibility all give false.
                return value is Visibility visibility && visibility == Visibility.Visible;
            }

            /// <summary>
            /// The converter is only used in one-way bindings, so values are never converted back.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        #endregion
    }
}
