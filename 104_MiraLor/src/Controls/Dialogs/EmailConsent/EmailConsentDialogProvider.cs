/*
 * Runs the email consent flow: it asks EmailConsentDialog.NeedsToShow whether the dialog applies,
 * stores the current UTC time for the signed-in account in the shared settings, shows the dialog
 * modally and, unless cancelled, sends the yes or no answer to the marketing consent API. Because
 * the time is stored before the dialog appears, even a dismissed dialog restarts the 14-day wait
 * for that account. A failed update is logged and swallowed, so the caller never sees it.
 */
using MiraLor.TagManager.Providers.EmailConsent;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuareFen.Logging;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs.EmailConsent
{
    public class EmailConsentDialogProvider : IEmailConsentDialogProvider
    {
        private readonly IEmailConsentConfigProvider emailConsentConfigProvider;
        private readonly ISharedSettingsRepository officeSuiteSettingsRepository;
        private readonly IBrivoViaService brivoViaService;

        public EmailConsentDialogProvider(
            IEmailConsentConfigProvider        emailConsentConfigProvider,
            ISharedSettingsRepository          officeSuiteSettingsRepository,
            IBrivoViaService                  brivoViaService)
        {
            this.emailConsentConfigProvider = emailConsentConfigProvider;
            this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
            this.brivoViaService = brivoViaService;
        }

        public async Task ExecuteEmailConsent()
        {
            if (await EmailConsentDialog.NeedsToShow(
                emailConsentConfigProvider,
                brivoViaService,
                officeSuiteSettingsRepository))
            {
                // The whole per-account dictionary is read, changed and written back, so an
                // existing entry for account A survives while account B's time is set to now.
                Dictionary<string, DateTime> shownDict = EmailConsentDialog.GetLastShowUTC(officeSuiteSettingsRepository);
                shownDict[brivoViaService.User.Account] = DateTime.UtcNow;
                EmailConsentDialog.SetLastShownUTC(shownDict, officeSuiteSettingsRepository);

                EmailConsentDialog emailConsentDialog = new EmailConsentDialog();
                emailConsentDialog.ShowDialog();

                // Cancel is the enum's default and the dialog sets no result without a button
                // press, so closing it any other way skips the update.
                if (emailConsentDialog.ConsentDialogResult != EmailConsentDialog.EmailConsentDialogResult.Cancel)
                {
                    try
                    {
                        var greetingEmailConsentOption = emailConsentDialog.ConsentDialogResult == EmailConsentDialog.EmailConsentDialogResult.Yes;
                        await brivoViaService.Api.UpdateMarketingConsent(greetingEmailConsentOption, brivoViaService.User.Account, brivoViaService.User.Token);
                    }
                    catch (Exception e)
                    {
                        Log.WriteError(nameof(EmailConsentDialog), $"Email consent status update failed: {e}");
                    }
                }
            }
        }
    }
}
