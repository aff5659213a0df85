/*
 * Picks one personal promo configuration from an array of candidates, with a default configuration
 * passed in alongside them.
 */
using OfficeSuite.TagManager.PersonalPromo;

namespace MiraLor.TagManager.Providers;

public interface IPromoFilter
{
    PersonalPromoConfiguration GetCorrespondingConfig(PersonalPromoConfiguration[] personalPromoConfigs, PersonalPromoConfiguration defaultConfig);
}
