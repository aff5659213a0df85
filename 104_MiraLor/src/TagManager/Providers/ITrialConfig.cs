/*
 * Trial on/off flag with a Changed event, so callers can check it again.
 */
namespace MiraLor.TagManager.Providers;

public interface ITrialConfig : IChangeable
{
    bool IsTrialEnabled { get; }
}
