/*
 * Adds, checks and removes the current user's Windows Run entry named TelreZo, whose value
 * launches the entry assembly with /autostart. All three methods work synchronously and return an
 * already completed task. The check counts as registered only when the stored value equals the
 * value this build would write.
 */
using Microsoft.Win32;
using System.Reflection;
using System.Threading.Tasks;

namespace SynchronizerApp.SystemRegistry
{
    public class AutoStartRegistry : IAutoStart
    {
        private const string TelreZoRegistryName = "TelreZo";
        private const string SystemAutoStartRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        public Task RegisterAppToAutoStart()
        {
            using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey(SystemAutoStartRegistry, true))
            {
                string RegistryValue = this.RegistryValue();
                rkApp.SetValue(TelreZoRegistryName, RegistryValue);

                return Task.CompletedTask;
            }
        }

        public Task<bool> IsAppRegisteredToAutoStart()
        {
            using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey(SystemAutoStartRegistry, true))
            {
                object RegistryValue = rkApp?.GetValue(TelreZoRegistryName);

                // Exact string match: if the executable has moved since registration, the stored
                // path no longer equals RegistryValue() and the result is false.
                if (RegistryValue != null && this.RegistryValue().Equals(RegistryValue))
                {
                    return Task.FromResult(true);
                }
                else
                {
                    return Task.FromResult(false);
                }
            }
        }

        public Task UnregisterAppFromAutoStart()
        {
            using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey(SystemAutoStartRegistry, true))
            {
                // Passing false means a missing value is ignored rather than throwing.
                rkApp.DeleteValue(TelreZoRegistryName, false);

                return Task.CompletedTask;
            }
        }

        private string RegistryValue()
        {
            string codeLocation = Assembly.GetEntryAssembly().Location;
            // The path is quoted so it still works with spaces, e.g. "C:\Program
            // Files\App\TelreZo.exe" /autostart.
            return $"\"{codeLocation}\" /autostart";
        }
    }
}
