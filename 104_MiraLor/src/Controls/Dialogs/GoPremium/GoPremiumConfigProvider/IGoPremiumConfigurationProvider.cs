using OfficeSuite.TagManager.GoPremium;

namespace MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider
{
    /// <summary>
    /// The remote settings of the upgrade offer shown after start: whether it is shown, how often
    /// and how many times.
    /// </summary>
    public interface IGoPremiumConfigurationProvider
    {
        GoPremiumConfiguration GetGoPremiumConfig();
    }
}
