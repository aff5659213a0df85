/*
 * Shared state that wizard pages read and write during one account setup. It holds flow flags,
 * mail, calendar and contacts server data, the OAuth outcome, the chosen provider, two certificate
 * exclusion lists and the run's analytics. Collection and personal-data members are created once
 * per context and are meant to be filled, not replaced.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Contacts.Core.Wpf.Models;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Models;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration.Services;

namespace OfficeSuite.Organizer.App.Wizard
{
    public class AccountWizardContext
    {
        #region Properties

        public bool RestartWizard { get; set; } = false;
        public bool ManualSetup { get; set; } = false;

        public MailConnectionSettingsPair MailSettings { get; set; }
        
        public CalendarHostData CalendarHostData { get; set; }
        
        public ContactsHostData ContactsHostData { get; set; }
        public string ContactsUsername { get; set; }

        public bool IsKnownServer { get; set; }
        public OAuthResult OAuthResult { get; set; }
        public bool IsOAuth { get; set; }

        public IMailConnectionSettingsProvider ConnectionSettingsProvider { get; set; }
        public ServerProviderType ServerProviderType { get; set; }

        public bool IsServerManuallySelected { get; set; } = false;
        
        /// <summary>
        /// Recomputed on each enumeration and without duplicates: permanent {a, b} and session {b,
        /// c} give a, b, c. Changes to either list show up on the next read.
        /// </summary>
        public IEnumerable<string> ExcludedCertificates => ExcludedCertificatesPermanent.Union(ExcludedCertificatesSession);

        /// <summary>
        /// Get-only members are created once per context, so pages modify their contents instead of
        /// assigning new objects.
        /// </summary>
        public EmailPersonalData MailPersonalData { get; } = new EmailPersonalData();
        public CalendarPersonalData CalendarPersonalData { get; } = new CalendarPersonalData();
        public List<string> ExcludedCertificatesPermanent { get; } = new List<string>();
        public List<string> ExcludedCertificatesSession { get; } = new List<string>();

        public AccountWizardAnalytics Analytics { get; } = new AccountWizardAnalytics();

        #endregion

        #region Constructors
        public AccountWizardContext()
        {

        }
        #endregion
    }
}
