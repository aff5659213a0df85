using OfficeSuite.TagManager.AutoTrial;

namespace MiraLor.TagManager.Providers.AutoTrial;

/// <summary>
/// Supplies the remote configuration of the one-off upsell: whether it is on, its in-apps and the
/// full-price days after a trial.
/// </summary>
public interface IOneOffUpsellConfigProvider
{
    OneOffUpsellConfiguration GetOneOffUpsellConfiguration();
}
