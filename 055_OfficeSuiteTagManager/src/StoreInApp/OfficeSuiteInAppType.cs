/*
 * Six string constants used as in-app type values, for example in the Type field of
 * MicrosoftStoreInAppData. Because they are const, their values are compiled into every caller.
 */
namespace OfficeSuite.TagManager.StoreInApp;

public class OfficeSuiteInAppType
{
    public const string Personal = "Personal";
    public const string Family = "Family";
    public const string HomeAndBusiness = "HomeAndBusiness";
    public const string Standard = "Standard";
    public const string Premium = "Premium";
    public const string Ultimate = "Ultimate";
}
