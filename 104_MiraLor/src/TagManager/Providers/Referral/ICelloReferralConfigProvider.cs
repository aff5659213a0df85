/*
 * Contract reporting whether the Cello referral feature is enabled.
 */
namespace MiraLor.TagManager.Providers.Referral;

public interface ICelloReferralConfigProvider
{
    bool GetIsCelloReferralEnabled();
}
