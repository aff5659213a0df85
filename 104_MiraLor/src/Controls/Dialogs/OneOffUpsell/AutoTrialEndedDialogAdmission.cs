/*
 * Decides whether the auto-trial-ended dialog may be shown. TryClaim refuses for premium users or
 * an unconsumed trial; otherwise it flips a shared IsDisplayed flag, so only the first claim
 * against those settings succeeds.
 */
using MiraLor.AppMode;
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Controls.Dialogs.OneOffUpsell;

public class AutoTrialEndedDialogAdmission
{
    private readonly IApplicationMode applicationMode;
    private readonly ISharedSettingsRepository sharedSettingsRepository;

    public AutoTrialEndedDialogAdmission
    (
        IApplicationMode applicationMode,
        ISharedSettingsRepository sharedSettingsRepository)
    {
        this.applicationMode = applicationMode;
        this.sharedSettingsRepository = sharedSettingsRepository;
    }

    public bool TryClaim(bool isTrialConsumed)
    {
        // These early exits leave the displayed flag untouched, so a later call can still claim
        // it.
        if (applicationMode.IsPremium || !isTrialConsumed)
        {
            return false;
        }

        var isClaimed = false;
        sharedSettingsRepository.ReadWriteAtomic((IAutoTrialEndedDialogSettings settings) =>
                        {
                            // The read and the write happen in the same ReadWriteAtomic callback.
                            // The first claim sees false and returns true, and later calls against
                            // the same settings see true.
                            isClaimed = !settings.IsDisplayed;
                            settings.IsDisplayed = true;
                        });
        return isClaimed;
    }
}
