/*
 * Declares the contract for application-wide locations and identifiers: data, log and cache
 * directories, schemes, domains and URLs for the embedded editors and viewers, log file names and
 * paths, account folders, service names and addresses, and migration numbers. Every member is
 * read-only except PreferencesStoragePassword and CefCachePath.
 */
using System;

namespace OfficeSuite.Organizer.Configuration
{
  public interface IGlobalSettings
  {
    string RootDirectory { get; }
    string DataDirectory { get; }
    string RootLogsDirectory { get; }
    string ImapLogsDirectory { get; }
    string Pop3LogsDirectory { get; }
    string SmtpLogsDirectory { get; }
    string AccountSetupLogsDirectory { get; }
    string BrowserProcessLogsDirectory { get; }
    string RootCacheDirectory { get; }
    string BrowserCacheDirectory { get; }
    string AttachmentsCacheDirectory { get; }
    /// <summary>
    /// Each embedded surface has its own scheme, domain and URL members, so a new surface would
    /// follow the same pattern.
    /// </summary>
    string EmbeddedResourceScheme { get; }
    string EmbeddedResourceDomain { get; }
    string EmbeddedResourceUrl { get; }
    string MailMessageScheme { get; }
    string MailEditorDomain { get; }
    string MailEditorUrl { get; }
    string MailEditorAppPath { get; }
    string MailEditorReplyMessagePath { get; }
    string MailEditorCreateCidFromBase64Path { get; }
    string GetContentSrcFromLocallImageFilePath { get; }
    string SignatureEditorScheme { get; }
    string SignatureEditorDomain { get; }
    string SignatureEditorUrl { get; }
    string SignatureUrl { get; }
    string SignatureDomain { get; }
    string SignatureServiceUrl { get; }
    string CidScheme { get; }
    string CidDomain { get; }
    string EventEditorScheme { get; }
    string EventEditorDomain { get; }
    string EventEditorUrl { get; }
    string EventEditorEditEvent { get; }
    string EventEditorCreateEvent { get; }
    string ApplicationId { get; }
    string BrowserProcessLogFile { get; }
    string MainLogFile { get; }
    string RendererProcessLogFile { get; }
    /// <summary>
    /// The bare file names above and these Path members are separate properties. The contract does
    /// not tie one to the other.
    /// </summary>
    string BrowserProcessLogFilePath { get; }
    string MainLogFilePath { get; }
    string RendererProcessLogFilePath { get; }
    string UserTempDir { get; }
    string LocalAccountFullPath { get; }
    string LocalAccountFolderName { get; }
    string LocalAccountGuid { get; }
    string TempAccountFolderName { get; }
    string TempAccountFullPath { get; }
    string TempAccountGuid { get; }
    /// <summary>
    /// One of only two setters here. The value is a Guid, not a string.
    /// </summary>
    Guid PreferencesStoragePassword { get; set; }
    string CefCachePath { get; set; }
    string ApplicationName { get; }
    /// <summary>
    /// Jagged array: each inner array is its own row, and rows may differ in length.
    /// </summary>
    string[][] CalendarContentTypes { get; }
    string MailViewerHostName { get; }
    string MailViewerMessageUrl { get; }
    string OrganizerServiceHostBaseAddress { get; }
    string MailIndexerServiceProcessName { get; }
    string MailIndexerServiceHostBaseAddress { get; }
    string MailIndexerServiceName { get; }
    string ProcessControlServiceName { get; }
    string NamedPipesServiceHostAddress { get; }
    string MailIndexerProcessControlServiceAddress { get; }
    string MapiServiceName { get; }
    string MapiServiceAddress { get; }
    string MailIndexerServiceAddress { get; }
    string ResourceFileRelativePath { get; }
    /// <summary>
    /// Migration numbers are read-only ints, so this contract gives callers no way to change them.
    /// </summary>
    int InitialCalendarMigration { get; }
    string ResourcesCacheDirectory { get; }
    string AttachedDatabaseAliasTemplate { get; }
    int ManageSignaturesInitialMigration { get; }
    int InitialContactsMigration { get; }
    string CacheDirectory { get; }
  }
}
