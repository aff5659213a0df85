/*
 * Reports whether this process owns the foreground window and can poll that state once a second on
 * a DispatcherTimer, raising TimerTick with the result. TrackGoBackground is raised only when
 * OnTrackGoBackground is called.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace Quarefen.GA4Analytics
{
    public class UIApplicationActivation : IApplicationActivation
    {
        private DispatcherTimer dispatcherTimer;
        private static readonly TimeSpan ACTIVE_TIMER_TICK = TimeSpan.FromSeconds(1);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern nint GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetWindowThreadProcessId(nint handle, out int processId);

        public bool IsApplicationActive
        {
            get
            {
                var handle = GetForegroundWindow();
                // A zero handle means no window is in the foreground, which counts as inactive.
                if (handle != IntPtr.Zero)
                {
                    // The returned thread id is discarded, and only the owning process id is
                    // compared.
                    _ = GetWindowThreadProcessId(handle, out int processId);

                    return processId == Process.GetCurrentProcess().Id;
                }

                return false;
            }
        }

        public event EventHandler TrackGoBackground;
        public void OnTrackGoBackground()
        {
            TrackGoBackground?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<bool> TimerTick;
        public void StartTimer()
        {
            // Each call stores a new timer in the field, and StopTimer stops whichever timer was
            // stored last.
            dispatcherTimer = new()
            {
                Interval = ACTIVE_TIMER_TICK,
            };

            dispatcherTimer.Tick += (s, e) =>
            {
                TimerTick?.Invoke(this, IsApplicationActive);
            };

            dispatcherTimer.Start();
        }

        public void StopTimer()
        {
            // The null check makes calling StopTimer before StartTimer harmless.
            dispatcherTimer?.Stop();
        }
    }
}
