/*
 * Reports the current region code and the current thread's culture name. Any exception is logged
 * and turned into an empty string instead of being thrown, so callers must handle an empty result.
 */
using System;
using System.Globalization;
using System.Threading;
using QuareFen.Logging;

namespace MiraLor.Utils
{
    public class SystemSettings
    {
        public static string GetRegion()
        {
            var regionName = string.Empty;
            try
            {
                // The region code is short, such as "US" for an en-US profile.
                regionName = RegionInfo.CurrentRegion.Name;
            }
            catch (Exception ex)
            {
                //user profile not assigned use default region setting
                var funcName = nameof(GetRegion);
                Log.WriteRelease(funcName, $"{funcName} failed with exception: => {ex}");
            }

            return regionName;
        }

        public static string GetRegionalFormat()
        {
            var regionName = string.Empty;
            try
            {
                // The culture name joins language and region, such as "en-US". It is empty for the
                // invariant culture.
                regionName = Thread.CurrentThread.CurrentCulture.Name;
            }
            catch (Exception ex)
            {
                //user profile not assigned use default region setting
                var funcName = nameof(GetRegionalFormat);
                Log.WriteRelease(funcName, $"{funcName} failed with exception: => {ex}");
            }

            return regionName;
        }
    }
}
