/*
 * Marks the trial of an in-app id as consumed, and checks per id whether it was consumed.
 */
namespace MiraLor.Settings.StandaloneTrial
{
    public interface IStandaloneTrialSettingsService
    {
        void ConsumeTrial(string inAppId);
        bool IsTrialConsumed(string inAppId);
    }
}
