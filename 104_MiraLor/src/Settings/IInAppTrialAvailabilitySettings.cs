/*
 * Records whether a trial is available for one in-app id.
 */
namespace MiraLor.Settings;

public interface IInAppTrialAvailabilitySettings
{
    string InApp { get; set; }

    bool IsTrialAvailable { get; set; }
}
