using System.Windows;
using System.Windows.Controls;
using QuareFen.ScreenRecording;
using MiraLor.Controls;

namespace MiraLor.Controls.Dialogs.Views
{
    /// <summary>
    /// Frames the area being captured while the take is made.
    ///
    /// It never takes focus and is transparent to the mouse, so the user keeps working in the document
    /// underneath it.
    /// </summary>
    internal sealed class RecordingAreaOverlay : OverlayWindow
    {
        /// <summary>
        /// Showing without activation and staying topmost keeps keyboard focus in the recorded
        /// window.
        /// </summary>
        public RecordingAreaOverlay()
        {
            ShowActivated = false;
            Focusable = false;
            Topmost = true;

            Border frame = new Border { BorderThickness = new Thickness(3) };
            frame.SetResourceReference(Border.BorderBrushProperty, "RecordingAreaFrameBrush");
            Content = frame;
        }

        public void Track(ScreenArea area)
        {
            Cover(area);
        }

        /// <summary>
        /// The extended styles need a native handle, so they are added once it exists;
        /// WS_EX_TRANSPARENT lets clicks pass through the frame.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);

            // WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW | WS_EX_TRANSPARENT
            AddExtendedStyle(0x08000000 | 0x00000080 | 0x00000020);
        }
    }

    /// <summary>
    /// The control panel shown over the recorded area while the recording is made.
    ///
    /// It must not take focus, so the recorded window keeps it while Pause and Stop are clicked.
    /// </summary>
    public partial class RecordingToolbarWindow : OverlayWindow
    {
        private const double BottomMargin = 24;
        /// <summary>
        /// Starting far off screen means the first Show, needed to measure the toolbar, does not
        /// flash it in the wrong place.
        /// </summary>
        private const double OffScreen = -20000;

        public RecordingToolbarWindow()
        {
            InitializeComponent();
            Topmost = true;
            Left = OffScreen;
            Top = OffScreen;
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);

            AddExtendedStyle(WsExNoActivate);
        }

        /// <param name="workArea">Where the toolbar may sit, in the same coordinates as <paramref name="area"/>.</param>
        public void PlaceOver(ScreenArea area, ScreenArea? workArea)
        {
            // The toolbar's bottom is the lower of the area's bottom and the work-area bottom, so
            // it stays above the taskbar when the area reaches past it.
            Rect region = ToDeviceIndependent(area);
            Rect clamp = workArea.HasValue ? ToDeviceIndependent(workArea.Value) : region;

            PlaceIn(region, System.Math.Min(region.Bottom, clamp.Bottom));
        }

        // No recorded area, so the toolbar is placed on the primary display's work area instead.
        public void PlaceOnPrimaryDisplay()
        {
            Rect area = SystemParameters.WorkArea;
            PlaceIn(area, area.Bottom);
        }

        private void PlaceIn(Rect bounds, double bottom)
        {
            // Uses ActualWidth and ActualHeight, which are zero until the window has been shown,
            // so callers must show it first.
            Left = bounds.Left + (bounds.Width - ActualWidth) / 2;
            Top = bottom - ActualHeight - BottomMargin;
        }
    }
}
