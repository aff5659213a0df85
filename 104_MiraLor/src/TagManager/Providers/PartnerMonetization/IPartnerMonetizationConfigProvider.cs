/*
 * Contract returning the partner monetization configuration in its with-trial form.
 */
using OfficeSuite.TagManager.PartnerMonetization;

namespace MiraLor.TagManager.Providers.PartnerMonetization;

public interface IPartnerMonetizationConfigProvider
{
    PartnerMonetizationWithTrialConfiguration GetPartnerMonetizationConfiguration();
}
