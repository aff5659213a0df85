/*
 * Hands a help or support URL to the URI opener, first adding exchange-code parameters when a user
 * is logged in. Open takes the contact-support URL from the app-links config, while OpenUrl takes
 * the caller's URL. Both pass it through BuildUrlWithExchangeCodeParameters and then OpenUrlAsync.
 * An exception from building or opening is logged and answered with a generic error dialog rather
 * than rethrown.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.DialogServices;
using MiraLor.OfficeSuiteUrl;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils;

namespace MiraLor.Help
{
    public class HelpCenter
    {
        private readonly IHelpCenterUrlBuilder helpCenterUrlBuilder;
        private readonly IBrivoViaService brivoViaService;
        private readonly IAppLinksConfigProvider appLinksConfigProvider;
        private readonly ILogger logger;
        private readonly IDialogsService dialogsService;
        private readonly IUriOpener uriOpener;

        public HelpCenter
        (
           IHelpCenterUrlBuilder helpCenterUrlBuilder,
           IBrivoViaService brivoViaService,
           IAppLinksConfigProvider appLinksConfigProvider,
           ILogger logger,
           IDialogsService dialogsService,
            IUriOpener uriOpener
        )
        {
            this.helpCenterUrlBuilder = helpCenterUrlBuilder;
            this.brivoViaService = brivoViaService;
            this.appLinksConfigProvider = appLinksConfigProvider;
            this.logger = logger;
            this.dialogsService = dialogsService;
            this.uriOpener = uriOpener;
        }

        public async Task Open()
        {
            // This config lookup sits outside the try, so a failure here reaches the caller
            // instead of the error dialog.
            string helpCenterUrl = appLinksConfigProvider.GetContactSupportUrl();

            try
            {
                string urlToOpen = await BuildUrlWithExchangeCodeParameters(helpCenterUrl);
                await OpenUrlAsync(urlToOpen);
            }
            catch (Exception e)
            {
                logger.LogError(e);
                dialogsService.ShowGenericErrorDialog();
            }
        }

        public async Task OpenUrl(string url)
        {
            try
            {
                string urlToOpen = await BuildUrlWithExchangeCodeParameters(url);
                await OpenUrlAsync(urlToOpen);
            }
            catch (Exception e)
            {
                logger.LogError(e);
                dialogsService.ShowGenericErrorDialog();
            }
        }

        private async Task<string> BuildUrlWithExchangeCodeParameters(string url)
        {
            string urlToOpen = url;

            // A signed-out user gets the URL back unchanged; only a logged-in user triggers the
            // exchange-code request and the rebuilt URL.
            if (brivoViaService.User.IsLogged)
            {
                string exchangeCodeParameters = await brivoViaService.GetExchangeCodeParameters();
                urlToOpen = helpCenterUrlBuilder.BuildHelpCenterUrl(url, exchangeCodeParameters);
            }

            return urlToOpen;
        }

        private Task OpenUrlAsync(string url)
        {
            // OpenSafe runs on a thread-pool thread through Task.Run, so the calling thread is not
            // occupied while the URI is opened.
            return Task.Run(() => uriOpener.OpenSafe(url));
        }
    }
}
