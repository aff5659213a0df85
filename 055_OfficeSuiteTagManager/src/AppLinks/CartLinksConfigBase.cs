/*
 * Builds cart URLs for one language: the code is cut to two lowercase letters, a few of them are
 * remapped, and the result replaces the {0} placeholder in both URL templates. Derived classes
 * supply the templates to this constructor.
 */
namespace OfficeSuite.TagManager.AppLinks;

public abstract class CartLinksConfigBase
{
    public CartLinksConfigBase(string cartUrl, string cartUrlForPlanUpgrade, string languageCode)
    {
        // The language code needs at least two characters; for example "cs-CZ" becomes "cs", and
        // then "cz" below.
        var twoLetterLangCode = languageCode[..2].ToLower();
        twoLetterLangCode = ModifyLanguageIfNeeded(twoLetterLangCode);
        CartUrl = string.Format(cartUrl, twoLetterLangCode);
        CartUrlForPlanUpgrade = string.Format(cartUrlForPlanUpgrade, twoLetterLangCode);
    }

    public string CartUrl { get; }

    public string CartUrlForPlanUpgrade { get; }

    private string ModifyLanguageIfNeeded(string twoLetterLangCode)
    {
        // Language code fix for Czech, Japanese and Chinese
        if (twoLetterLangCode == "cs")
        {
            twoLetterLangCode = "cz";
        }
        else if (twoLetterLangCode == "ja")
        {
            twoLetterLangCode = "jp";
        }
        else if (twoLetterLangCode == "zh")
        {
            twoLetterLangCode = "cn";
        }

        return twoLetterLangCode;
    }
}
