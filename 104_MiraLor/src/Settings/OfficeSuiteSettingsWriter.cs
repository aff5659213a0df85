/*
 * Awaits a settings write and, if it throws, logs the exception under this class's name and
 * returns normally, so callers never see the failure. A null delegate also ends in the logged
 * path.
 */
using QuareFen.Configuration;
using QuareFen.Logging;
using System;
using System.Threading.Tasks;

namespace MiraLor.Settings
{
    public class OfficeSuiteSettingsWriter
    {
        public static async Task Write(Func<Task> writeAction)
        {
            try
            {
                await writeAction();
            }
            catch (Exception ex)
            {
                var tag = nameof(OfficeSuiteSettingsWriter);
                Log.WriteError(tag, $"Failed to write settings with Exception: {ex}");
            }
        }
    }
}
