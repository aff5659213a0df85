/*
 * Tells whether the install is marked as coming from the one-off upsell. It returns true only when
 * a referrer can be read and matches the fixed referrer text, ignoring case; otherwise it returns
 * false.
 */
using System;
using QuareFen.Configuration.Installer;

namespace MiraLor.Controls.Dialogs.OneOffUpsell
{
    public static class OneOffUpsellInstallExtensions
    {
        private const string OneOffUpsellReferrer = "oneoff_upsell";

        public static bool IsOneOffUpsellInstall(this IInstallDataRegistries installDataRegistries)
        {
            return installDataRegistries.TryReadReferrer(out var referrer)
                   && string.Equals(referrer, OneOffUpsellReferrer, StringComparison.OrdinalIgnoreCase);
        }
    }
}
