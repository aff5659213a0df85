using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DocumentLibrary;
using MiraLor.LockedFeatures;
using Color = System.Windows.Media.Color;

namespace PowerPoint
{
    /// <summary>
    /// The slide show: the presentation's visible slides full screen on the monitor the view model names, each drawn by
    /// the engine and faded in over its transition's time. A click, the arrow keys, Space, Enter, Page Up and Down and
    /// the wheel go from slide to slide (with the show's timings, by themselves too), Home and End to the first and last,
    /// Escape or the last slide ends it (the show loops when it should); a click on a hyperlink follows it. The pen draws
    /// freeforms, kept or dropped when the show ends; the presenter view shows the next slide and the notes.
    /// </summary>
    public partial class SlideShowWindow : Window
    {
        private readonly PowerPointViewModel viewModel;
        private readonly DispatcherTimer advanceTimer = new DispatcherTimer();
        private PresenterView presenterView;
        private int current;
        private bool drawing;
        private bool ended;

        public SlideShowWindow(PowerPointViewModel viewModel, int from)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            DataContext = viewModel;
            current = VisibleFrom(from, 1) ?? from;
            advanceTimer.Tick += (s, e) => Next();

            Rect monitor = viewModel.ShowPresentationOn.Bounds;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = monitor.Left;
            Top = monitor.Top;
            Width = monitor.Width;
            Height = monitor.Height;
            Loaded += OnLoaded;
            SizeChanged += (s, e) => ShowSlide(false);
            Closed += (s, e) => EndShow();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
            viewModel.SlideShowStarted();
            if (viewModel.UsePresenterView)
            {
                presenterView = new PresenterView { Owner = this };
                presenterView.KeyDown += (s, args) => OnKeyDown(args);
                presenterView.Show();
            }
            ShowSlide(true);
            Activate();
        }

        private Size SlidePixelSize
        {
            get
            {
                DpiScale dpi = VisualTreeHelper.GetDpi(this);
                Size fitted = viewModel.FitViewportForSize(ActualWidth, ActualHeight);
                return new Size(fitted.Width * dpi.DpiScaleX, fitted.Height * dpi.DpiScaleY);
            }
        }

        /// <summary>Shows the current slide (fading it in over its transition when the show comes to it) and starts its timing.</summary>
        private void ShowSlide(bool arriving)
        {
            if (ActualWidth <= 0 || ended)
                return;

            viewModel.Idx = current;
            SlideImage.Source = viewModel.DrawFullscreenSlide(current, SlidePixelSize);
            FreeformImage.Source = null;
            if (arriving)
            {
                viewModel.Transition(current).Match(transition =>
                {
                    SlideImage.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromSeconds(transition.getDuration())));
                    transition.Dispose();
                }, () => { });
            }

            advanceTimer.Stop();
            if (viewModel.AdvanceType == SlideshowAdvanceType.UseTimings && viewModel.AutoAdvanceAfter > 0)
            {
                advanceTimer.Interval = TimeSpan.FromSeconds(viewModel.AutoAdvanceAfter);
                advanceTimer.Start();
            }
            presenterView?.ShowSlide(viewModel, current, VisibleFrom(current + 1, 1));
        }

        /// <summary>The first visible slide from the index on, in the direction; null when there is none.</summary>
        private int? VisibleFrom(int index, int step)
        {
            for (int idx = index; idx >= 0 && idx < viewModel.SlideCount; idx += step)
            {
                if (viewModel.IsSlideVisible(idx))
                    return idx;
            }
            return null;
        }

        private void GoTo(int? slide)
        {
            if (slide is int idx)
            {
                current = idx;
                ShowSlide(true);
            }
        }

        private void Next()
        {
            int? next = VisibleFrom(current + 1, 1) ?? (viewModel.LoopContinuously ? VisibleFrom(0, 1) : null);
            if (next.HasValue)
                GoTo(next);
            else
                Close();
        }

        private void Previous() => GoTo(VisibleFrom(current - 1, -1));

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Right: case Key.Down: case Key.Space: case Key.Enter: case Key.PageDown: case Key.N:
                    Next();
                    break;
                case Key.Left: case Key.Up: case Key.Back: case Key.PageUp: case Key.P:
                    Previous();
                    break;
                case Key.Home:
                    GoTo(VisibleFrom(0, 1));
                    break;
                case Key.End:
                    GoTo(VisibleFrom(viewModel.SlideCount - 1, -1));
                    break;
                case Key.Escape:
                    Close();
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
                Next();
            else
                Previous();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Point modelPoint = ToModel(e.GetPosition(SlideImage));
            if (viewModel.Pointer == PointerOptions.Pen)
            {
                Color pen = viewModel.PenColor;
                using (var color = new DocumentLibrary.Color(pen.R, pen.G, pen.B, pen.A))
                using (DrawMLColor lineColor = DrawMLColor.createFromColor(color))
                    viewModel.BeginFreeform(current, modelPoint, lineColor);
                drawing = true;
                CaptureMouse();
                return;
            }

            var link = viewModel.HitHyperlink(modelPoint, current);
            if (link.HasValue)
                link.Match(location => viewModel.HandleHyperlink(slide => GoTo(slide), location, current), () => { });
            else
                Next();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point modelPoint = ToModel(e.GetPosition(SlideImage));
            if (drawing)
            {
                viewModel.AddFreeformPoint(modelPoint);
                FreeformImage.Source = viewModel.DrawFreeforms(SlidePixelSize, new Rect(viewModel.SlideSize), FreeformImage.Source);
                return;
            }

            var link = viewModel.HitHyperlink(modelPoint, current);
            Cursor = link.HasValue ? Cursors.Hand : null;
            ToolTip = link.Match(location => viewModel.FullscreenTooltipText(location), () => null);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!drawing)
                return;

            drawing = false;
            ReleaseMouseCapture();
            viewModel.EndFreeform();
            FreeformImage.Source = viewModel.DrawFreeforms(SlidePixelSize, new Rect(viewModel.SlideSize), FreeformImage.Source);
        }

        private Point ToModel(Point point)
        {
            Size slide = viewModel.SlideSize;
            return SlideImage.ActualWidth > 0
                ? new Point(point.X * slide.Width / SlideImage.ActualWidth, point.Y * slide.Height / SlideImage.ActualHeight)
                : point;
        }

        private void Next_Click(object sender, RoutedEventArgs e) => Next();

        private void Previous_Click(object sender, RoutedEventArgs e) => Previous();

        private void Arrow_Click(object sender, RoutedEventArgs e) => viewModel.Pointer = PointerOptions.Arrow;

        /// <summary>The pen is the Inking feature: a user whose plan locks it sees the locked-feature dialog first, as the Review tab's inking does, and draws only when going on from it.</summary>
        private void PenColor_Click(object sender, RoutedEventArgs e)
        {
            LockedFeatureDialogResult result = MiraLor.EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(PowerpointLockedFeatures.Inking, this);
            if (result.IsDisplayed && !result.Continue)
                return;

            viewModel.PenColor = (Color)ColorConverter.ConvertFromString((string)((MenuItem)sender).Tag);
            viewModel.Pointer = PointerOptions.Pen;
        }

        private void EraseInk_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ClearFreeForms();
            FreeformImage.Source = null;
        }

        private void EndShow_Click(object sender, RoutedEventArgs e) => Close();

        /// <summary>The show's freeforms are kept on their slides or dropped, as the user says, and the editor takes over.</summary>
        private void EndShow()
        {
            ended = true;
            advanceTimer.Stop();
            presenterView?.Close();
            if (viewModel.HasUnsavedFreeforms())
            {
                if (MessageBox.Show(Owner ?? Application.Current.MainWindow, "Do you want to keep your ink annotations?", Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    viewModel.SaveFreeformsFromSlideShow();
                else
                    viewModel.ClearFreeForms();
            }
            viewModel.Pointer = PointerOptions.Arrow;
            viewModel.SlideShowEnded();
        }
    }
}
