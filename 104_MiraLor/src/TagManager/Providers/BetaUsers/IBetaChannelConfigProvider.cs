/*
 * Contract reporting whether the beta channel should be enforced.
 */
namespace MiraLor.TagManager.Providers.BetaUsers;

public interface IBetaChannelConfigProvider
{
    public bool GetEnforceBetaChannel();
}
