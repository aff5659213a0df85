namespace MiraLor.BrivoVia
{
    /// <summary>
    /// IInAppProvider implementation used for OfficeSuite.
    /// </summary>
    public class OfficeSuiteInAppProvider : IInAppProvider
    {
        /// <summary>
        /// Returns a fixed store product identifier; this is the only value this class provides.
        /// </summary>
        public string Get()
        {
            return "com.quarefen.office.windows.personal-no-fonts-no-addons.inapp";
        }
    }
}
