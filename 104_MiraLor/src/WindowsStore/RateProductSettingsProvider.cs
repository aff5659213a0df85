/*
 * Exposes the product-rating counters, first-launch value, stored version and rated flag kept in
 * RenriNia.Settings.ProductRating. Getters read that settings object directly. Each setter passes
 * RenriNia.ChangeSettings a callback that writes the field only when the new value differs from
 * the current one, returning true when it wrote and false otherwise.
 */
using System;

namespace MiraLor.WindowsStore
{
    public class RateProductSettingsProvider : IRateProductSettingsProvider
    {
        public int ProductLaunches
        {
            get { return RenriNia.Settings.ProductRating.ProductLaunches; }
            // The comparison goes through the property getter, which reads RenriNia.Settings
            // rather than the settings argument. For example, setting 5 while 5 is stored returns
            // false and writes nothing.
            set { RenriNia.ChangeSettings((settings) =>
            {
                if (ProductLaunches != value)
                {
                    settings.ProductRating.ProductLaunches = value;
                    return true;
                }
                return false;
            }); }
        }
        public long FirstLaunchDate
        {
            get { return RenriNia.Settings.ProductRating.FirstLaunchDate; }
            set
            {
                RenriNia.ChangeSettings((settings) =>
                {
                    if (FirstLaunchDate != value)
                    {
                        settings.ProductRating.FirstLaunchDate = value;
                        return true;
                    }
                    return false;
                });
            }
        }
        public int RateDialogDisplays
        {
            get { return RenriNia.Settings.ProductRating.RateDialogDisplays; }
            set { RenriNia.ChangeSettings((settings) =>
            {
                if (RateDialogDisplays != value)
                {
                    settings.ProductRating.RateDialogDisplays = value;
                    return true;
                }
                return false;
            }); }
        }
        public Version LastStoredVersion
        {
            get
            {
                // The null-conditional makes this getter return null when ProductRating is null.
                // The value is kept in RateDialogForcedVersion, not under a field of this
                // property's name.
                Version rdfv = RenriNia.Settings.ProductRating?.RateDialogForcedVersion;
                return rdfv;
            }
            set
            {
                RenriNia.ChangeSettings((settings) =>
                {
                    // Version's != compares component values and accepts null on either side, so
                    // assigning null over a stored version counts as a change.
                    if (LastStoredVersion != value)
                    {
                        settings.ProductRating.RateDialogForcedVersion = value;
                        return true;
                    }
                    return false;
                });
            }
        }
        public bool VersionAlreadyRated
        {
            get { return RenriNia.Settings.ProductRating.VersionRated; }
            set
            {
                RenriNia.ChangeSettings((settings) =>
                {
                    if (VersionAlreadyRated != value)
                    {
                        settings.ProductRating.VersionRated = value;
                        return true;
                    }
                    return false;
                });
            }
        }
    }
}
