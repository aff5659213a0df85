/*
 * Reads and updates the tip-of-the-day state, which is the last tip number shown and when it was
 * shown, held in the application settings repository. The getters read a fresh copy on every
 * access. TryGetNextTip only checks whether a tip is due. TryClaimNextTip runs the same check
 * inside an atomic read-write and, when it passes, stores the new number and time.
 */
using System;
using CommonServiceLocator;
using OfficeSuite.Settings;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Settings;

namespace MiraLor.Controls.Dialogs.TipOfTheDay
{
    public class TipOfTheDayDialogSettings
    {
        public const int MaxTipNumber = 20;

        private readonly IApplicationSettingsRepository applicationSettingsRepository;

        public TipOfTheDayDialogSettings() : this(ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>())
        {
        }

        public TipOfTheDayDialogSettings(IApplicationSettingsRepository applicationSettingsRepository)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;
        }

        public int TipNumber
        {
            get
            {
                var settings = applicationSettingsRepository.Read<ITipOfTheDayDialogSettings>();
                return settings.TipNumber;
            }
        }

        public DateTime LastTimeDisplayed
        {
            get
            {
                var settings = applicationSettingsRepository.Read<ITipOfTheDayDialogSettings>();
                return settings.LastTimeDisplayed;
            }
        }

        public bool TryGetNextTip(DateTime utcNow, int delayInMinutes, out int tipNumber)
        {
            // Only reports the next tip; nothing is written back, so calling it repeatedly gives
            // the same answer.
            var settings = applicationSettingsRepository.Read<ITipOfTheDayDialogSettings>(DataLoadingMode.Initialized);
            return TryGetNextTip(settings, utcNow, delayInMinutes, out tipNumber);
        }

        public bool TryClaimNextTip(DateTime utcNow, int delayInMinutes, out int tipNumber)
        {
            var claimedTipNumber = 0;

            try
            {
                applicationSettingsRepository.ReadWriteAtomic((ITipOfTheDayDialogSettings settings) =>
                {
                    // Each run of the delegate starts from zero, so a tip number is returned only
                    // when the latest run stored it.
                    claimedTipNumber = 0;

                    if (TryGetNextTip(settings, utcNow, delayInMinutes, out var updatedTipNumber))
                    {
                        settings.TipNumber = updatedTipNumber;
                        settings.LastTimeDisplayed = utcNow;
                        claimedTipNumber = updatedTipNumber;
                    }
                });
            }
            catch
            {
                // Any failure of the atomic update counts as no tip claimed, so the caller shows
                // nothing rather than seeing an exception.
                claimedTipNumber = 0;
            }

            tipNumber = claimedTipNumber;
            return claimedTipNumber != 0;
        }

        private static bool TryGetNextTip(ITipOfTheDayDialogSettings settings, DateTime utcNow, int delayInMinutes, out int tipNumber)
        {
            // Both conditions must hold. For example, stored tip 3 shown 40 minutes ago with a
            // delay of 30 yields tip 4; with a delay of 60 it yields nothing.
            if ((utcNow - settings.LastTimeDisplayed).TotalMinutes >= delayInMinutes && settings.TipNumber <= MaxTipNumber)
            {
                tipNumber = settings.TipNumber + 1;
                return true;
            }

            tipNumber = 0;
            return false;
        }
    }
}
