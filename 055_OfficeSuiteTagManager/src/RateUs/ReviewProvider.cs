/*
 * Review destinations; G2 is first, so it is the default value.
 */
namespace OfficeSuite.TagManager.RateUs;

public enum ReviewProvider
{
    G2,

    Trustpilot,

    OfficeHappyFlow,
}
