/*
 * Builds InAppCartUrls from the app-links service. It awaits the service's URL set and passes its
 * three OfficeSuite cart fields to the constructor in personal, trial, redirect order.
 */
using MiraLor.AppLinksService;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.Payment
{
    public class OfficeSuiteCartUrls : ICartUrls
    {
        private readonly OfficeSuiteAppLinksService officeSuiteAppLinksService;

        public OfficeSuiteCartUrls(OfficeSuiteAppLinksService officeSuiteAppLinksService)
        {
            this.officeSuiteAppLinksService = officeSuiteAppLinksService;
        }

        public async Task<InAppCartUrls> Load()
        {
            // The fields are read only after this await completes, and any exception thrown here
            // surfaces in the returned task.
            var appLinksUrls = await officeSuiteAppLinksService.LoadOrDefaultUrls();

            return new InAppCartUrls(appLinksUrls.OfficeSuiteCartUrlPersonal,
                appLinksUrls.OfficeSuiteCartUrlPersonalWithTrial,
                appLinksUrls.OfficeSuiteCartUrlRedirect);
        }
    }
}
