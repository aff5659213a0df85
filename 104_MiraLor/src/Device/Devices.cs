/*
 * Starts RUNDLL32.EXE with the PRINTUI.DLL arguments and raises AddFinished once that process
 * exits. Add starts the process and calls Process_Exited, which keeps queueing itself on the
 * dispatcher at ApplicationIdle priority until HasExited is true. It then disposes the process,
 * clears the static field and raises the event.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MiraLor.Device
{
    public class Devices
    {
        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);

        public event EventHandler AddFinished;
        public void Add()
        {
            // The field is static, so while any instance's process still runs, every call returns
            // at once and raises nothing.
            if ((processAddDevice != null)
                    && !(processAddDevice.HasExited))
                return;

            ProcessStartInfo processStartInfo = new ProcessStartInfo("RUNDLL32.EXE");
            processStartInfo.Arguments = "PRINTUI.DLL,PrintUIEntry /il";
            processStartInfo.UseShellExecute = true;

            try
            {
                processAddDevice = Process.Start(processStartInfo);

                // Waits at most one second, giving the process time to open a window before its
                // handle is read.
                processAddDevice.WaitForExit(1000);

                //try to start in foreground
                if (processAddDevice.MainWindowHandle != System.IntPtr.Zero)
                    SetForegroundWindow((int)processAddDevice.MainWindowHandle);

                //poll until the process has exited
                Process_Exited(null, null);
            }
            catch
            {
                // A failed launch ends silently, so AddFinished is never raised for it.
                return;
            }
        }
        protected virtual void OnAddFinished()
        {
            AddFinished?.Invoke(this, EventArgs.Empty);
        }
        private void Process_Exited(object sender, EventArgs e)
        {
            if (processAddDevice != null
                    && processAddDevice.HasExited)
            {
                processAddDevice.Dispose();
                processAddDevice = null;
                OnAddFinished();
            }
            else
            {
                EldaNix.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)delegate
                        {
                            Process_Exited(null, null);
                            return;
                        });
            }
        }
        private static Process processAddDevice;
    }
}
