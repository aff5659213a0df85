using System;
using System.Globalization;
using MiraLor.AutoUpdate.SilentUpdateAllowance;

namespace MiraLor.AutoUpdate
{
    /// <summary>
    /// Decides when automatic updates give way to the user's own install: once the automatic installs have failed
    /// the allowed number of times, or an update has waited longer than the allowed minutes since it was first found
    /// (<see cref="SilentUpdatePermissionWriter"/> keeps that time).
    /// </summary>
    public class SilentUpdatePermissionChecker
    {
        public const string FailuresLimitReason = "failures_limit";
        public const string TimeLimitReason = "time_limit";

        private readonly int switchToManualAfterMinutes;
        private readonly uint allowedAutomaticUpdateFailuresCount;

        public SilentUpdatePermissionChecker(int switchToManualAfterMinutes, uint allowedAutomaticUpdateFailuresCount)
        {
            this.switchToManualAfterMinutes = switchToManualAfterMinutes;
            this.allowedAutomaticUpdateFailuresCount = allowedAutomaticUpdateFailuresCount;
        }

        public SilentUpdateData ShouldDisableSilentUpdate()
        {
            if (AutoUpdateSettings.AutomaticUpdateFailuresCount >= allowedAutomaticUpdateFailuresCount)
            {
                return new SilentUpdateData(true, FailuresLimitReason);
            }

            DateTime? firstFound = SilentUpdatePermissionWriter.FirstUpdateReceivedUtc;
            if (firstFound.HasValue && DateTime.UtcNow - firstFound.Value > TimeSpan.FromMinutes(switchToManualAfterMinutes))
            {
                return new SilentUpdateData(true, TimeLimitReason);
            }

            return new SilentUpdateData(false);
        }
    }

    /// <summary>
    /// Keeps, in <see cref="IAutoUpdateSettings.LatestSilentUpdateInfo"/>, when the update that waits for its
    /// install was first found; a successful update or a change of the update mode starts over.
    /// </summary>
    public static class SilentUpdatePermissionWriter
    {
        internal static DateTime? FirstUpdateReceivedUtc =>
            DateTime.TryParse(AutoUpdateSettings.LatestSilentUpdateInfo, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var received)
                ? received
                : (DateTime?)null;

        /// <summary>
        /// Only the first update found since the last reset starts the wait.
        /// </summary>
        public static void NewUpdateReceived()
        {
            if (FirstUpdateReceivedUtc == null)
            {
                AutoUpdateSettings.LatestSilentUpdateInfo = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            }
        }

        public static void Reset()
        {
            AutoUpdateSettings.LatestSilentUpdateInfo = string.Empty;
            AutoUpdateSettings.AutomaticUpdateFailuresCount = 0;
            AutoUpdateSettings.IsManualUpdateForced = false;
        }
    }
}
