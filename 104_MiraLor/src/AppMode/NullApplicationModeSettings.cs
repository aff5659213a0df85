/*
 * Settings with fixed defaults: never one-off, an empty edition, and a settable
 * TrialExtendedStartUtc.
 */
namespace MiraLor.AppMode
{
    using System;

    public class NullApplicationModeSettings : IApplicationModeSettings
    {
        public DateTime TrialExtendedStartUtc { get; set; }

        public bool IsOneOff => false;

        public string OneOffEdition => string.Empty;
    }
}
