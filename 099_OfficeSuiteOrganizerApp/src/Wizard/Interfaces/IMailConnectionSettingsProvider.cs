/*
 * Searches for mail configurations for the wizard in two stages: settings that connect, and
 * settings that also authenticate with given credentials. Default incoming and outgoing settings
 * are exposed as well.
 */
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Mail.Core;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces
{
    public interface IMailConnectionSettingsProvider
    {
        Task<AccountWizardMailConfiguration> GetConnectableSettingsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Adds credentials and an ignored-certificate list to the search; both stages return an
        /// AccountWizardMailConfiguration.
        /// </summary>
        Task<AccountWizardMailConfiguration> GetAuthenticatableSettings(MailCredentialsPair mailCredentials, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken);

        MailConnectionSettings DefaultIncomingSettings { get; }

        MailConnectionSettings DefaultOutgoingSettings { get; }
    }
}
