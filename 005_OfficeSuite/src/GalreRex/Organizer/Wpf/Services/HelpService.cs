/*
 * Opens one of two fixed help pages, for general help or for the account wizard. Both requests go
 * through one helper that logs failures.
 */
using MiraLor.Utils;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;

namespace GalreRex.Organizer.Wpf.Services
{
    internal class HelpService : IHelpService
    {
        private const string NeedHelpUri = "https://help.example/categories/mail";
        private const string NeedAccountWizardHelpUri = "https://help.example/articles/account-setup?platform=windows";

        private readonly ILogger logger;

        public HelpService(ILogger logger)
        {
            this.logger = logger;
        }

        private void TryShowHelp(string url)
        {
            try
            {
                UriUtils.OpenSafe(url, null);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                // Rethrows after logging, so the failure still reaches the caller of ShowHelp or
                // ShowAccountWizardHelp.
                throw;
            }
        }

        public void ShowHelp()
        {
            TryShowHelp(NeedHelpUri);
        }

        public void ShowAccountWizardHelp()
        {
            TryShowHelp(NeedAccountWizardHelpUri);
        }
    }
}
