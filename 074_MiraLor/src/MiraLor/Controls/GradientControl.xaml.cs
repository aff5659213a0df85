/*
 * Edits a gradient's stops on a strip. The bound GradientStops collection becomes GradStop markers
 * on DrawCanvas, and each offset from 0 to 1 is mapped across PreviewRect's width. Selection flows
 * both ways: clicking a marker highlights it and writes its rank by offset into GradientIndex, and
 * an outside change to GradientIndex highlights the marker at that rank. Dragging a marker turns
 * the mouse x back into an offset, runs MoveGradient on each step and runs CommitChange on
 * release. Clicking the strip runs AddGradient with the offset under the mouse. GradientColor
 * recolours only the selected marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Wpf.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for GradientControl.xaml
    /// </summary>
    public partial class GradientControl : UserControl
    {
        public static readonly DependencyProperty GradientPictureProperty = DependencyProperty.RegisterAttached("GradientPicture", typeof(ImageSource), typeof(GradientControl));

        /// <summary>
        /// Each new non-null collection rebuilds every marker. A null value is ignored and the old
        /// markers stay.
        /// </summary>
        public static readonly DependencyProperty GradientStopsProperty = DependencyProperty.RegisterAttached("GradientStops", typeof(IEnumerable<MSGradientStop>), typeof(GradientControl),
            new UIPropertyMetadata(OnGradientStopsChanged));

        /// <summary>
        /// This holds a rank among the stops sorted by offset, not an index into the bound
        /// collection.
        /// </summary>
        public static readonly DependencyProperty GradientIndexProperty = DependencyProperty.RegisterAttached("GradientIndex", typeof(uint), typeof(GradientControl),
            new PropertyMetadata(OnGradientIndexChanged));

        /// <summary>
        /// The new colour goes only to the marker that is selected at the time of the change. A
        /// null item or colour falls back to black.
        /// </summary>
        public static readonly DependencyProperty GradientColorProperty = DependencyProperty.RegisterAttached("GradientColor", typeof(ColorItem), typeof(GradientControl),
            new PropertyMetadata(OnGradientColorChanged));

        /// <summary>
        /// CommitChange runs with a null parameter on mouse release after a drag. AddGradient
        /// receives the float offset clicked on the strip. MoveGradient receives the float offset
        /// on every drag step.
        /// </summary>
        public static readonly DependencyProperty CommitChangeProperty = DependencyProperty.RegisterAttached("CommitChange", typeof(ICommand), typeof(GradientControl));

        public static readonly DependencyProperty AddGradientProperty = DependencyProperty.RegisterAttached("AddGradient", typeof(ICommand), typeof(GradientControl));
        public static readonly DependencyProperty MoveGradientProperty = DependencyProperty.RegisterAttached("MoveGradient", typeof(ICommand), typeof(GradientControl));

        public GradientControl()
        {
            InitializeComponent();
        }

        public static ImageSource GetGradientPicture(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(GradientPictureProperty);
        }

        public static void SetGradientPicture(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(GradientPictureProperty, value);
        }

        public static IEnumerable<MSGradientStop> GetGradientStops(DependencyObject obj)
        {
            return (IEnumerable<MSGradientStop>)obj.GetValue(GradientStopsProperty);
        }

        public static void SetGradientStops(DependencyObject obj, IEnumerable<MSGradientStop> value)
        {
            obj.SetValue(GradientStopsProperty, value);
        }

        private static void OnGradientStopsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gc = d as GradientControl;

            if (gc != null)
            {
                var newStops = e.NewValue as IEnumerable<MSGradientStop>;
                if (newStops != null)
                    gc.OnGradientStopsChanged(newStops);
            }
        }

        /// <summary>
        /// Markers are placed only once the control is loaded, because PreviewRect has no width
        /// before layout. The Loaded handler places them later.
        /// </summary>
        private void OnGradientStopsChanged(IEnumerable<MSGradientStop> newStops)
        {
            DrawCanvas.Children.Clear();
            Stops.Clear();

            foreach (var stop in newStops)
                AddStop(stop);

            if (IsLoaded)
                PositionStops();

            // The first stop in collection order is selected, which may not be the lowest offset.
            // Its sorted rank is pushed into GradientIndex. With no stops, GradientIndex keeps its
            // old value.
            if (Stops?.Count > 0)
                Select(Stops[0]);
        }

        /// <summary>
        /// Markers are kept in the order they were added. Rank lookups sort a copy by Offset and
        /// leave this list as it is.
        /// </summary>
        private List<GradStop> Stops = new List<GradStop>();

        private void Select(GradStop stop)
        {
            Highlight(stop);
            SetGradientIndex(this, StopToPos(stop));
        }

        /// <summary>
        /// Stops that share an offset all get the lowest rank. For offsets 0.5, 0.5 and 1, the two
        /// 0.5 stops both map to 0, so either one's rank selects the first 0.5 stop in sorted
        /// order.
        /// </summary>
        private uint StopToPos(GradStop stop)
        {
            return (uint)Stops.OrderBy(gs => gs.Offset).ToList().FindIndex(gs => gs.Offset == stop.Offset);
        }

        public static ColorItem GetGradientColor(DependencyObject obj)
        {
            return (ColorItem)obj.GetValue(GradientColorProperty);
        }

        public static void SetGradientColor(DependencyObject obj, ColorItem value)
        {
            obj.SetValue(GradientColorProperty, value);
        }

        private static void OnGradientColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stop = (d as GradientControl)?.SelectedGradStop;
            if (stop != null)
                stop.Color = (e.NewValue as ColorItem)?.Color ?? Colors.Black;
        }

        public static ICommand GetCommitChange(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommitChangeProperty);
        }

        public static void SetCommitChange(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommitChangeProperty, value);
        }

        public static ICommand GetAddGradient(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(AddGradientProperty);
        }

        public static void SetAddGradient(DependencyObject obj, ICommand value)
        {
            obj.SetValue(AddGradientProperty, value);
        }

        public static ICommand GetMoveGradient(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(MoveGradientProperty);
        }

        public static void SetMoveGradient(DependencyObject obj, ICommand value)
        {
            obj.SetValue(MoveGradientProperty, value);
        }

        /// <summary>
        /// Exactly the given marker ends up selected. Passing null clears every marker.
        /// </summary>
        private void Highlight(GradStop stop)
        {
            foreach (var gs in Stops)
                gs.Selected = gs == stop;
        }

        public static uint GetGradientIndex(DependencyObject obj)
        {
            return (uint)obj.GetValue(GradientIndexProperty);
        }

        public static void SetGradientIndex(DependencyObject obj, uint value)
        {
            obj.SetValue(GradientIndexProperty, value);
        }

        private static void OnGradientIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GradientControl)?.OnGradientIndexChanged((uint)e.NewValue);
        }

        private void OnGradientIndexChanged(uint pos)
        {
            // An out-of-range rank leaves the current highlight as it is.
            if (pos < Stops.Count)
                Highlight(PosToStop(pos));
        }

        /// <summary>
        /// This sorts a copy by offset and indexes into it. For offsets 1, 0 and 0.4, rank 1 gives
        /// the marker at 0.4.
        /// </summary>
        private GradStop PosToStop(uint pos)
        {
            return Stops.OrderBy(gs => gs.Offset).ToList()[(int)pos];
        }

        /// <summary>
        /// The marker and the canvas child are added together, so Stops and DrawCanvas.Children
        /// stay in step. They are also cleared together.
        /// </summary>
        private void AddStop(MSGradientStop gradient)
        {
            var stopElement = new GradStop
            {
                Color = gradient.Color.Color,
                Offset = gradient.Offset
            };

            stopElement.PreviewMouseDown += Circle_MouseDown;
            stopElement.PreviewMouseUp += Circle_MouseUp;
            stopElement.MouseMove += Circle_MouseMove;

            Stops.Add(stopElement);
            DrawCanvas.Children.Add(stopElement);
        }

        /// <summary>
        /// DragOffset is the gap between the marker's left edge and the mouse at a left press, so
        /// the marker keeps its grab point while dragging. It is null when no press is active.
        /// Dragging becomes true only once the marker has actually moved.
        /// </summary>
        double? DragOffset;
        bool Dragging;

        private void Circle_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves still arrive outside the marker because the left press captured the mouse.
            if (DragOffset.HasValue && SelectedGradStop != null)
            {
                var x = Mouse.GetPosition(DrawCanvas).X - DragOffset.Value;
                // The marker's left edge is kept between the positions of offsets 0 and 1, and
                // moves of 1 pixel or less are ignored.
                var x1 = Clamp(x, XPositionFromOffset(0), XPositionFromOffset(1));
                if (Math.Abs(x1 - Canvas.GetLeft(sender as UIElement)) > 1)
                {
                    // update offset
                    Dragging = true;

                    var offset = OffsetFromPosition(x1);

                    GetMoveGradient(this).Execute((float)offset);

                    // The selected marker is moved, not the sender. PositionStops then repositions
                    // every marker from its offset.
                    SelectedGradStop.Offset = offset;
                    PositionStops();
                }
            }
        }

        /// <summary>
        /// This assumes a &lt;= b. For a = -8, b = 192 and x = 250 the result is 192.
        /// </summary>
        private double Clamp(double x, double a, double b)
        {
            return Math.Min(b, Math.Max(x, a));
        }

        private void Circle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A plain click with no movement commits nothing.
            if (DragOffset.HasValue && Dragging)
            {
                GetCommitChange(this)?.Execute(null);
            }

            ((UIElement)sender)?.ReleaseMouseCapture();
            DragOffset = null;
            Dragging = false;
        }

        private void Circle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var circle = sender as GradStop;
            Select(circle);

            SelectedGradStop.Focus();

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragOffset = Mouse.GetPosition(DrawCanvas).X - Canvas.GetLeft(sender as UIElement);

                circle?.CaptureMouse();
            }

            if (e.RightButton == MouseButtonState.Pressed)
            {
                // Canvas left is the offset's x minus 8, as set by PositionFromOffsetTransform.
                // Adding 8 back places the colour picker at the stop's offset.
                double leftCord = Canvas.GetLeft(SelectedGradStop) + 8;

                ColorPicker.Margin = new Thickness(leftCord, ColorPicker.Margin.Top, ColorPicker.Margin.Right, ColorPicker.Margin.Bottom);

                ColorPicker.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// The transform is rebuilt on each use so it follows the current layout. It scales x by
        /// the strip width, then shifts by the strip's left edge minus 8, with y landing at the
        /// strip's height minus 8. For width 200 and a left edge of 10, offset 0.25 maps to x = 50
        /// + 10 - 8 = 52.
        /// </summary>
        private GeneralTransform PositionFromOffsetTransform
        {
            get
            {
                var transform = new TransformGroup();
                transform.Children.Add(new ScaleTransform(PreviewRect.ActualWidth, 1));
                transform.Children.Add(new TranslateTransform(-8 + PreviewRect.TransformToAncestor(this).Transform(new Point(0, 0)).X,
                    -8 + PreviewRect.ActualHeight));
                return transform;
            }
        }

        /// <summary>
        /// The inverse gives offset = (x - left + 8) / width. With the numbers above, x = 52 gives
        /// (52 - 10 + 8) / 200 = 0.25.
        /// </summary>
        private GeneralTransform OffsetFromPositionTransform
        {
            get
            {
                return PositionFromOffsetTransform.Inverse;
            }
        }

        private Point PositionFromOffset(double offset)
        {
            return PositionFromOffsetTransform.Transform(new Point(offset, 0));
        }

        private double XPositionFromOffset(double offset)
        {
            return PositionFromOffset(offset).X;
        }

        /// <summary>
        /// The result is not clamped, so an x outside the strip gives an offset below 0 or above 1.
        /// </summary>
        private double OffsetFromPosition(double position)
        {
            return OffsetFromPositionTransform.Transform(new Point(position, 0)).X;
        }

        /// <summary>
        /// This returns the first marker with Selected set, or null when none is selected.
        /// </summary>
        private GradStop SelectedGradStop
        {
            get
            {
                return Stops.FirstOrDefault(gs => gs.Selected);
            }
        }

        private void GradientControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PositionStops();
        }

        private void PositionStops()
        {
            // With zero width, every offset would map to the same x, so markers keep their old
            // places until a size change or Loaded.
            if (PreviewRect.ActualWidth == 0)
                return;

            foreach (var stop in Stops)
            {
                var position = PositionFromOffset(stop.Offset);
                Canvas.SetLeft(stop, position.X);
                Canvas.SetTop(stop, position.Y);
            }
        }

        private void PreviewRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Subtracting 8 cancels the inverse's +8, so the offset is measured from the strip's
            // left edge: (x - left) / width. This handler adds no marker itself.
            float offset = (float)OffsetFromPosition(Mouse.GetPosition(DrawCanvas).X - 8);
            GetAddGradient(this)?.Execute(offset);
        }

        private void GradientControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Opacity = IsEnabled ? 1.0 : 0.2;
        }

        private void GradientControl_Loaded(object sender, RoutedEventArgs e)
        {
            PositionStops();
        }
    }
}
