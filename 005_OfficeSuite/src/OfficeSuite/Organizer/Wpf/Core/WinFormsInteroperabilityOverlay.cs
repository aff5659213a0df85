/*
 * Shows a WinForms control over a WPF element by placing it in a borderless, owned Form that is
 * kept above the element's area of the owner window. The constructor builds the form and
 * subscribes to owner moves and resizes, target resizes, opacity changes and close. It shows the
 * form once the owner window's handle exists. Each size or location event queues at most one
 * Reposition, which converts the target's position and size to device pixels and screen
 * coordinates and moves the form there.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Point = System.Windows.Point;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class WinFormsInteroperabilityOverlay : ContentControl
    {
        #region Win32 Helpers
        private static class Win32
        {
            [StructLayout(LayoutKind.Sequential)]
            public struct POINT
            {
                public int X;
                public int Y;

                public POINT(int x, int y)
                {
                    X = x;
                    Y = y;
                }

                /// <summary>
                /// Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                /// neighbour, e.g. 150.5 becomes 150 and 151.5 becomes 152.
                /// </summary>
                public POINT(Point pt)
                {
                    X = Convert.ToInt32(pt.X);
                    Y = Convert.ToInt32(pt.Y);
                }
            }

            [DllImport("user32.dll")]
            internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

            [DllImport("user32.dll")]
            internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
        }
        #endregion Win32 Helpers

        #region Fields
        private readonly Window owner;
        private readonly FrameworkElement placementTarget;
        private readonly System.Windows.Forms.Form form;
        private DispatcherOperation repositionCallback;
        #endregion Fields

        #region Constructors
        public WinFormsInteroperabilityOverlay(FrameworkElement placementTarget, System.Windows.Forms.Control winformsControl)
        {
            this.placementTarget = placementTarget;
            // The placement target must already be in a window, since owner is used at once below.
            this.owner = Window.GetWindow(placementTarget);

            form = new System.Windows.Forms.Form();
            form.Opacity = owner.Opacity;
            form.ShowInTaskbar = false;
            form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            winformsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            form.Controls.Add(winformsControl);

            owner.SizeChanged += (a, b) => OnSizeLocationChanged();
            owner.LocationChanged += (a, b) => OnSizeLocationChanged();
            this.placementTarget.SizeChanged += (a, b) => OnSizeLocationChanged();
            if (owner.IsVisible)
            {
                InitialShow();
            }
            else
            {
                // Until SourceInitialized the owner has no HWND, so showing the form is deferred
                // to that event.
                owner.SourceInitialized += (a, b) => InitialShow();
            }
            var opacityDescriptor = DependencyPropertyDescriptor.FromProperty(OpacityProperty, typeof(Window));
            EventHandler opacityChanged = (a, b) => form.Opacity = owner.Opacity;
            opacityDescriptor.AddValueChanged(owner, opacityChanged);
            // The value-changed subscription is removed when the owner closes; the descriptor
            // holds on to the handler until then.
            owner.Closed += (a, b) => opacityDescriptor.RemoveValueChanged(owner, opacityChanged);

            // Closing the overlay form closes the owner window as well.
            form.FormClosing += (a, b) => owner.Close();
        }
        #endregion Constructors

        private void InitialShow()
        {
            var nativeWindow = new System.Windows.Forms.NativeWindow();
            // Wrapping the owner's HWND lets form.Show make the owner window the form's owner; the
            // handle is released right after so the wrapper does not keep it.
            nativeWindow.AssignHandle(((HwndSource)PresentationSource.FromVisual(owner)).Handle);
            form.Show(nativeWindow);
            nativeWindow.ReleaseHandle();
        }

        private void OnSizeLocationChanged()
        {
            // Coalesces a burst of events into one queued Reposition; Reposition clears the field
            // first so later events can queue again.
            if (repositionCallback == null)
            {
                repositionCallback = owner.Dispatcher.InvokeAsync(Reposition, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        private void Reposition()
        {
            repositionCallback = null;
            Point position = placementTarget.TranslatePoint(new Point(0, 0), owner);
            Point size = new Point(placementTarget.ActualWidth, placementTarget.ActualHeight);
            HwndSource windowSource = (HwndSource)PresentationSource.FromVisual(owner);
            HwndTarget target = windowSource.CompositionTarget;
            // WPF units are scaled to device pixels; e.g. at 150% scaling, a target at (100,40)
            // sized 200×100 becomes (150,60) and 300×150.
            position = target.TransformToDevice.Transform(position);
            size = target.TransformToDevice.Transform(size);
            Win32.POINT _position = new Win32.POINT(position);
            // Turns the client-area point into screen coordinates, which the owned top-level form
            // needs for MoveWindow.
            Win32.ClientToScreen(windowSource.Handle, ref _position);
            Win32.POINT _size = new Win32.POINT(size);
            Win32.MoveWindow(form.Handle, _position.X, _position.Y, _size.X, _size.Y, true);
        }
    }
}
