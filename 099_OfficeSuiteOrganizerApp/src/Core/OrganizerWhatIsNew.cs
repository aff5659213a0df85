/*
 * Passes theme, app-link and web-URL dependencies straight to the shared what's-new feature base
 * and supplies the organizer's module name.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Themes;
using MiraLor.NewFeatures;
using MiraLor.TagManager.Providers.AppLinks;

namespace OfficeSuite.Organizer.App.Core
{
    public class OrganizerWhatIsNew : OfficeWhatIsNewFeatures
    {
        public OrganizerWhatIsNew(IApplicationThemesManager themesManager, IAppLinksConfigProvider appLinksProvider,
            IQuareFenWebUrls webUrls) : base(themesManager, appLinksProvider, webUrls)
        {
        }

        private const string OrganizerProductName = "mail";

        /// <summary>
        /// Overrides the base's module name with the constant above.
        /// </summary>
        protected override string ModuleName
        {
            get { return OrganizerProductName; }
        }
    }
}
