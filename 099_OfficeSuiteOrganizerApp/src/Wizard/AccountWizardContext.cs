/*
 * Shared state for one account wizard run, read and written by its steps. It holds setup flags,
 * mail connection settings, personal and host data for mail, calendar and contacts, certificate
 * exclusions, OAuth results, the server provider choice and analytics. Get-only members are
 * created once with the context, so every step fills the same instances in place. Settable members
 * may be replaced or left null.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Models;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.OAuth2;
using OfficeSuite.Contacts.Common.DataTransfer;

namespace OfficeSuite.Organizer.App.Wizard;

public class AccountWizardContext
{
    public bool RestartWizard { get; set; }
    public bool ManualSetup { get; set; }
    public bool SkipCalendarAccount { get; set; }
    public bool AddExplicitCalendarAccount { get; set; }

    public MailConnectionSettingsPair MailSettings { get; set; }

    /// <summary>
    /// Get-only and created eagerly, so steps fill this object and never receive null.
    /// </summary>
    public EmailPersonalData MailPersonalData { get; } = new EmailPersonalData();
    public CalendarPersonalData CalendarPersonalData { get; } = new CalendarPersonalData();

    public CalendarHostData CalendarHostData { get; set; }
    public ContactsHostData ContactsHostData { get; set; }
    public string ContactsUsername { get; set; }

    /// <summary>
    /// Two separate lists; callers that need both should read ExcludedCertificates rather than
    /// either list alone.
    /// </summary>
    public List<string> ExcludedCertificatesPermanent { get; } = new List<string>();
    public List<string> ExcludedCertificatesSession { get; } = new List<string>();

    /// <summary>
    /// Union is deferred and distinct, so each enumeration reflects the lists' current contents.
    /// Permanent {A, B} and session {B, C} give A, B, C.
    /// </summary>
    public IEnumerable<string> ExcludedCertificates => ExcludedCertificatesPermanent.Union(ExcludedCertificatesSession);

    public bool IsKnownServer { get; set; }

    public OAuthResult OAuthResult { get; set; }
    public bool IsOAuth { get; set; }

    public IMailConnectionSettingsProvider ConnectionSettingsProvider { get; set; }

    public AccountWizardAnalytics Analytics { get; } = new AccountWizardAnalytics();
    public ServerProviderType ServerProviderType { get; set; }
    public bool IsServerManuallySelected { get; set; }
    public string AttemptedCalDavServerUrl { get; set; }
}
