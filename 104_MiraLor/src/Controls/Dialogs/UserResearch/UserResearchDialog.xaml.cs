/*
 * Keeps a dialog window pinned near the bottom-right corner of its owner window, or of the primary
 * monitor's work area when it has no owner. Placement is recomputed when the dialog first renders,
 * when its own size changes and, once it is loaded, whenever the owner moves or resizes. The owner
 * handlers are removed again when the dialog closes. A maximized owner is measured by the work
 * area of its monitor instead of by its own bounds.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using QuareFen.Framework.Wpf.DialogService;
using Window = System.Windows.Window;

namespace MiraLor.Controls.Dialogs.UserResearch
{
    public partial class UserResearchDialog : TileWindow, IDialogWindow
    {
        /// <summary>
        /// Gaps in device-independent units kept between the dialog and the right and bottom edges
        /// it is pinned to.
        /// </summary>
        private const double RightMargin = 28;
        private const double BottomMargin = 32;

        public UserResearchDialog()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.Manual;

            // The position math subtracts ActualWidth and ActualHeight, which hold real values
            // only after layout, so placement waits for the first render and repeats on every
            // later resize.
            ContentRendered += (_, _) => MoveToBottomRightCorner();
            SizeChanged += (_, _) => MoveToBottomRightCorner();
            // Owner handlers are added on Loaded and removed on Closed, so the owner's move and
            // resize events stop reaching this dialog after it closes.
            Loaded += (_, _) => AttachToOwner();
            Closed += (_, _) => DetachFromOwner();
        }

        private void AttachToOwner()
        {
            if (Owner is null)
                return;

            Owner.LocationChanged += OnOwnerLocationChanged;
            Owner.SizeChanged += OnOwnerSizeChanged;
        }

        private void DetachFromOwner()
        {
            if (Owner is null)
                return;

            Owner.LocationChanged -= OnOwnerLocationChanged;
            Owner.SizeChanged -= OnOwnerSizeChanged;
        }

        private void OnOwnerLocationChanged(object? sender, EventArgs e) => MoveToBottomRightCorner();

        private void OnOwnerSizeChanged(object sender, SizeChangedEventArgs e) => MoveToBottomRightCorner();

        private void MoveToBottomRightCorner()
        {
            double rightEdge;
            double bottomEdge;

            if (Owner is null)
            {
                // Stand-alone fallback: primary-monitor work area.
                rightEdge = SystemParameters.WorkArea.Right;
                bottomEdge = SystemParameters.WorkArea.Bottom;
            }
            else if (Owner.WindowState == WindowState.Maximized)
            {
                // Pin to the right and bottom work-area edge of the owner's monitor.
                var workArea = GetOwnerWorkAreaCorner();
                rightEdge = workArea.X;
                bottomEdge = workArea.Y;
            }
            else
            {
                // For a non-maximized owner, its own outer right and bottom edges, in the same
                // units as Left and Top, give the corner.
                rightEdge = Owner.Left + Owner.ActualWidth;
                bottomEdge = Owner.Top + Owner.ActualHeight;
            }

            // Example: a corner at (1600, 900) with a 400 by 200 dialog gives Left = 1600 - 400 -
            // 28 = 1172 and Top = 900 - 200 - 32 = 668.
            Left = rightEdge - ActualWidth - RightMargin;
            Top = bottomEdge - ActualHeight - BottomMargin;
        }

        // The work-area bottom and right edge of the monitor the owner window is on, in WPF device-independent units.
        private Point GetOwnerWorkAreaCorner()
        {
            // Screen.FromHandle picks the monitor that holds the owner window; its WorkingArea
            // leaves out the taskbar and is measured in physical pixels.
            var workingArea = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(Owner).Handle).WorkingArea;
            var corner = new Point(workingArea.Right, workingArea.Bottom); // Physical pixels.

            var presentationSource = PresentationSource.FromVisual(Owner);
            if (presentationSource?.CompositionTarget is { } compositionTarget)
            {
                // TransformFromDevice divides by the display scale, so at 150% a pixel corner of
                // (2560, 1400) becomes about (1706.7, 933.3); without a composition target the
                // pixel values are returned unchanged.
                corner = compositionTarget.TransformFromDevice.Transform(corner);
            }

            return corner;
        }
    }
}
