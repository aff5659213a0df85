/*
 * Builds cart URLs by inserting a language code taken from a culture name into format strings, and
 * keeps the redirect path as given.
 */
namespace OfficeSuite.TagManager.AppLinks
{
    public class CartLinksConfig
    {
        public CartLinksConfig(string cartUrl, string cartUrlForPlanUpgrade, string cartRedirect, string languageCode)
        {
            // languageCode needs at least two characters or Substring throws; for "cs-CZ" the
            // first two are "cs", which ModifyLanguageIfNeeded then turns into "cz" before both
            // URLs are formatted.
            var twoLetterLangCode = languageCode.Substring(0, 2).ToLower();
			twoLetterLangCode = ModifyLanguageIfNeeded(twoLetterLangCode);

            CartUrl = string.Format(cartUrl, twoLetterLangCode);
            CartUrlForPlanUpgrade = string.Format(cartUrlForPlanUpgrade, twoLetterLangCode);
            CartRedirect = cartRedirect;
        }

        public string CartUrl { get; }

		public string CartUrlForPlanUpgrade { get; }

        public string CartRedirect { get; }

		/// <summary>
		/// Only cs, ja and zh are remapped, to cz, jp and cn; any other code is returned unchanged.
		/// </summary>
		private string ModifyLanguageIfNeeded(string twoLetterLangCode)
		{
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

		public static CartLinksConfig Default { get; } = new CartLinksConfig(
			"https://checkout.quarefen.com/{0}/v3/in-app",
			"https://checkout.quarefen.com/{0}/in-app",
			"/in-app-complete",
			"en-US");

		public static CartLinksConfig ConsumablesDefault { get; } = new CartLinksConfig(
			"https://checkout.quarefen.com/{0}/in-app",
			"https://checkout.quarefen.com/{0}/in-app",
			"/in-app-complete",
			"en-US");
	}
}
