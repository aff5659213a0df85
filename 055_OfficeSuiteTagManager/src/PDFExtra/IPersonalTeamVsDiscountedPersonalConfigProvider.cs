/*
 * Supplies the personal-team versus discounted-personal configuration to callers without fixing
 * its source.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
    public interface IPersonalTeamVsDiscountedPersonalConfigProvider
    {
        PersonalTeamVsDiscountedPersonalConfiguration GetPersonalTeamVsDiscountedPersonalConfig();
    }
}
