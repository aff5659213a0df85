using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace NativeWrappers
{
    /// <summary>
    /// Watches a registry key of a hive, with its subkeys, from Start until Stop: each change of a
    /// value or of a subkey under it raises RegChanged, on the monitor's own thread. A key that
    /// can't be opened ends the monitoring at once.
    /// </summary>
    public class RegistryMonitor : IDisposable
    {
        private const int KeyQueryValue = 0x0001;
        private const int KeyNotify = 0x0010;
        private const int StandardRightsRead = 0x00020000;
        private const int RegNotifyChangeName = 0x1;
        private const int RegNotifyChangeLastSet = 0x4;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int samDesired, out IntPtr phkResult);

        [DllImport("advapi32.dll")]
        private static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool watchSubtree, int notifyFilter, IntPtr hEvent, bool asynchronous);

        [DllImport("advapi32.dll")]
        private static extern int RegCloseKey(IntPtr hKey);

        private readonly RegistryHive hive;
        private readonly string subKey;
        private readonly object sync = new object();
        private Thread thread;
        private ManualResetEvent stopEvent;

        public RegistryMonitor(RegistryHive hive, string subKey)
        {
            this.hive = hive;
            this.subKey = subKey;
        }

        public event EventHandler RegChanged;

        public bool IsMonitoring
        {
            get
            {
                lock (sync)
                {
                    return thread != null;
                }
            }
        }

        public void Start()
        {
            lock (sync)
            {
                if (thread != null)
                {
                    return;
                }

                stopEvent = new ManualResetEvent(false);
                thread = new Thread(Monitor) { IsBackground = true, Name = "RegistryMonitor " + subKey };
                thread.Start(stopEvent);
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                if (thread == null)
                {
                    return;
                }

                stopEvent.Set();
                thread = null;
                stopEvent = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// The notification is asked for again after each change, and is tied to this thread,
        /// which lives until Stop.
        /// </summary>
        private void Monitor(object state)
        {
            ManualResetEvent stop = (ManualResetEvent)state;
            // RegistryHive's values are the predefined HKEY handles (sign-extended on 64 bits).
            int result = RegOpenKeyEx(new IntPtr((int)hive), subKey, 0, StandardRightsRead | KeyQueryValue | KeyNotify, out IntPtr key);
            try
            {
                if (result != 0)
                {
                    return;
                }

                using (AutoResetEvent changed = new AutoResetEvent(false))
                {
                    WaitHandle[] handles = { changed, stop };
                    while (RegNotifyChangeKeyValue(key, true, RegNotifyChangeName | RegNotifyChangeLastSet, changed.SafeWaitHandle.DangerousGetHandle(), true) == 0
                           && WaitHandle.WaitAny(handles) == 0)
                    {
                        RegChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            finally
            {
                if (result == 0)
                {
                    RegCloseKey(key);
                }

                lock (sync)
                {
                    if (thread == Thread.CurrentThread)
                    {
                        thread = null;
                        stopEvent = null;
                    }
                }

                stop.Dispose();
            }
        }
    }
}
