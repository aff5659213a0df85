/*
 * Supplies fixed names, URLs, named-pipe service addresses and file-system paths that the rest of
 * the application reads from one settings object. Derived classes provide only the abstract roots
 * (local app data, temp, data, cache and attachments directories). Every directory or file path
 * here is recomputed on each read by appending fixed segments to those roots. Property
 * initializers run before the constructor body, so the constructor can join the scheme and domain
 * defaults into URLs and build the service addresses once. Nothing else in the class assigns those
 * values afterwards.
 */
using System;
using System.IO;

namespace OfficeSuite.Organizer.Configuration;

public abstract class GlobalSettings : IGlobalSettings
{
    /// <summary>
    /// Within this class each scheme/domain pair is read by the constructor, which joins them as
    /// scheme + "://" + domain, so changing a default here changes the matching URL property.
    /// </summary>
    public string EmbeddedResourceScheme { get; private set; } = "http";
    public string EmbeddedResourceDomain { get; private set; } = "embedded";

    public String MailMessageScheme { get; private set; } = "http";
    public String MailEditorDomain { get; private set; } = "mail-editor";
    public String MailEditorAppPath { get; private set; } = "edit-mail-message";

    public String SignatureEditorScheme { get; private set; } = "http";
    public String SignatureEditorDomain { get; private set; } = "signature";
    public String SignatureDomain { get; private set; } = "account-signature";

    public String CidScheme { get; private set; } = "cid";
    public String CidDomain { get; private set; } = string.Empty;

    public string EventEditorScheme { get; private set; } = "http";
    public string EventEditorDomain { get; private set; } = "event-editor";
    public string EventEditorEditEvent { get; private set; } = "edit-event";
    public string EventEditorCreateEvent { get; private set; } = "create-event";

    public String ApplicationId { get; private set; } = "Quarefen.OfficeSuite.Mail";
    public String BrowserProcessLogFile { get; private set; } = "BrowserProcess.log";
    public String MainLogFile { get; private set; } = "ElranexMail.log";
    public String RendererProcessLogFile { get; private set; } = "RendererProcess.log";
    /// <summary>
    /// Evaluated once when the object is built, so a later change to the process temp path is not
    /// reflected here.
    /// </summary>
    public String UserTempDir { get; private set; } = Path.GetTempPath();

    /// <summary>
    /// Each inner array is a MIME type/subtype pair, e.g. { "text", "calendar" } for text/calendar.
    /// </summary>
    public string[][] CalendarContentTypes { get; } = { new[] { "text", "calendar" }, new[] { "text", "x-vcalendar" } };

    public string MailViewerHostName { get; } = "mail-viewer";
    public string NamedPipesServiceHostAddress { get; } = "net.pipe://localhost";
    public string MapiServiceName { get; } = "MapiService";


    /// <summary>
    /// Reads no abstract member, so no derived override runs before the derived constructor has
    /// finished; new entries added here should keep to non-abstract members.
    /// </summary>
    public GlobalSettings()
    {
        EmbeddedResourceUrl = EmbeddedResourceScheme + "://" + EmbeddedResourceDomain;
        MailEditorUrl = MailMessageScheme + "://" + MailEditorDomain;
        SignatureEditorUrl = SignatureEditorScheme + "://" + SignatureEditorDomain;
        SignatureUrl = SignatureEditorScheme + "://" + SignatureDomain;
        ApplicationName = "ElranexMail";
        MailViewerMessageUrl = MailMessageScheme + "://" + MailViewerHostName;
        EventEditorUrl = EventEditorScheme + "://" + EventEditorDomain;
        MailIndexerProcessControlServiceAddress = NamedPipesServiceHostAddress + MailIndexerServiceHostBaseAddress + "/" + ProcessControlServiceName;
        MapiServiceAddress = NamedPipesServiceHostAddress + OrganizerServiceHostBaseAddress + "/" + MapiServiceName;
        MailIndexerServiceAddress = NamedPipesServiceHostAddress + MailIndexerServiceHostBaseAddress + "/" + MailIndexerServiceName;
    }


    /// <summary>
    /// Supplied by the derived class; RootDirectory and, through it, every Logs path are built on
    /// this value.
    /// </summary>
    protected abstract String OfficeSuiteLocalAppDataDirectory { get; }

    public string RootDirectory
    {
        get { return OfficeSuiteLocalAppDataDirectory; }
    }

    public string RootLogsDirectory
    {
        // Example: a root of "R" gives "R/Logs", and the protocol and account-setup folders below
        // sit one level deeper, e.g. "R/Logs/Imap".
        get { return RootDirectory + "/Logs"; }
    }

    public String ImapLogsDirectory
    {
        get { return RootLogsDirectory + "/Imap"; }
    }

    public String Pop3LogsDirectory
    {
        get { return RootLogsDirectory + "/Pop3"; }
    }

    public String SmtpLogsDirectory
    {
        get { return RootLogsDirectory + "/Smtp"; }
    }

    public String AccountSetupLogsDirectory
    {
        get { return RootLogsDirectory + "/AccountSetup"; }
    }

    public String BrowserProcessLogsDirectory
    {
        // Same folder as RootLogsDirectory, so the browser and renderer log files sit beside the
        // main log file.
        get { return RootLogsDirectory; }
    }

    /// <summary>
    /// Both RootCacheDirectory and BrowserCacheDirectory start from this value.
    /// </summary>
    protected abstract String OfficeSuiteLocalTempDirectory { get; }

    public abstract String DataDirectory { get; }

    public String RootCacheDirectory
    {
        get { return OfficeSuiteLocalTempDirectory + "\\Cache"; }
    }

    public String BrowserCacheDirectory
    {
        get { return System.IO.Path.Combine(OfficeSuiteLocalTempDirectory, "Cache\\Browser"); }
    }

    public String ResourcesCacheDirectory
    {
        get { return RootCacheDirectory + "/Resources"; }
    }

    public string EmbeddedResourceUrl { get; private set; }
    public String MailEditorUrl { get; private set; }

    public String MailEditorReplyMessagePath
    {
        get { return "reply-message"; }
    }

    public String MailEditorCreateCidFromBase64Path
    {
        get { return "createCidFromBase64"; }
    }

    public String GetContentSrcFromLocallImageFilePath
    {
        get { return "getContentSrcFromLocallImageFile"; }
    }

    public String SignatureEditorUrl { get; private set; }
    public String SignatureUrl { get; private set; }

    public String SignatureServiceUrl
    {
        get { return "/signature-service"; }
    }

    public string EventEditorUrl { get; private set; }

    public string RendererProcessLogFilePath
    {
        get { return BrowserProcessLogsDirectory + "/" + RendererProcessLogFile; }
    }

    /// <summary>
    /// Only these two properties have public setters; nothing here assigns them, so they keep their
    /// type defaults until a caller sets them.
    /// </summary>
    public Guid PreferencesStoragePassword { get; set; }
    public string CefCachePath { get; set; }

    public string BrowserProcessLogFilePath
    {
        get { return BrowserProcessLogsDirectory + "/" + BrowserProcessLogFile; }
    }

    public string MainLogFilePath
    {
        get { return RootLogsDirectory + "/" + MainLogFile; }
    }

    public String ApplicationName { get; private set; }

    public abstract String AttachmentsCacheDirectory { get; }

    public string LocalAccountFolderName
    {
        get { return "Local"; }
    }

    public string LocalAccountGuid
    {
        get { return "00000000-0000-0000-0000-000000000000"; }
    }

    /// <summary>
    /// Built from the abstract DataDirectory, e.g. "D" gives "D/Local"; TempAccountFullPath gives
    /// "D/Temp" the same way.
    /// </summary>
    public string LocalAccountFullPath
    {
        get { return DataDirectory + "/" + LocalAccountFolderName; }
    }

    public string TempAccountFolderName
    {
        get { return "Temp"; }
    }

    public string TempAccountGuid
    {
        get { return "11111111-1111-1111-1111-111111111111"; }
    }

    public string TempAccountFullPath
    {
        get { return DataDirectory + "/" + TempAccountFolderName; }
    }

    public string MailViewerMessageUrl { get; }

    public string OrganizerServiceHostBaseAddress
    {
        get { return "/Mail/OfficeSuite"; }
    }

    public string MailIndexerServiceProcessName
    {
        get { return "OfficeSuite.Mail.Indexer.exe"; }
    }

    public string MailIndexerServiceName
    {
        get { return "WordsFromHtmlExtractorService"; }
    }

    public string MailIndexerServiceHostBaseAddress
    {
        get { return "/Mail/MailIndexer"; }
    }

    public string ProcessControlServiceName
    {
        get { return "ProcessControlService"; }
    }

    public string MailIndexerProcessControlServiceAddress { get; }
    public string MapiServiceAddress { get; }
    public string MailIndexerServiceAddress { get; }
    public abstract string CacheDirectory { get; }

    public int InitialCalendarMigration
    {
        get { return 4; }
    }

    public string ResourceFileRelativePath
    {
        get { return "Resources/resources.pak"; }
    }

    public string AttachedDatabaseAliasTemplate
    {
        // Composite format string: string.Format with 3 gives "attached_3".
        get { return "attached_{0}"; }
    }

    public int ManageSignaturesInitialMigration
    {
        get { return 7; }
    }

    public int InitialContactsMigration
    {
        get { return 11; }
    }
}
