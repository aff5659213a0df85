namespace QuareFen.Windows.CommandLine;

/// <summary>
/// Command-line switch names; a switch is written as StartSymbol, name, Separator and value.
/// </summary>
public static class Arguments
{
    public const string ShowPlansFromCustomPromoNotification = "show-plans-fromcustompromo";
    public const string ShowAbandonedPurchase = "show-abandoned-purchase";
    public const string ShowGridLines = "show-grid-lines";

    /// <summary>
    /// Source file of a scan, with its horizontal and vertical DPI in the two switches that follow.
    /// </summary>
    public const string ScannedFileArgument = "scanned-source-file";
    public const string ScannedFileHorizontalDpiArgument = "scanned-source-file-horizontal-dpi";

    public const string ScannedFileVerticalDpiArgument = "scanned-source-file-vertical-dpi";

    /// <summary>
    /// Whether to run text recognition on the scan, and in which languages.
    /// </summary>
    public const string ShouldRecognizeText = "should-recognize-text";

    public const string RecognizeTextLanguages = "recognize-text-languages";

    public const string ClipboardArgument = "clipboard";

    public const string BlankPageArgument = "blank-page";

    /// <summary>
    /// Width and height for a new blank page.
    /// </summary>
    public const string BlankPageWidthArgument = "blank-page-width";

    public const string BlankPageHeightArgument = "blank-page-height";

    public const string OpenTemporaryFileArgument = "open-temporary-file";

    public const string TempFileNameArgument = "temp-file-name";

    public const string OpenDocumentRevisionArgument = "open-document-revision";

    public const string ExtraActionArgument = "extra-action";

    /// <summary>
    /// Action and host app sent by the Office add-in; values are in
    /// MicrosoftOfficeAddinArgumentValues.
    /// </summary>
    public const string MicrosoftOfficeAddinActionArgument = "microsoft-office-addin-action";

    public const string MicrosoftOfficeAddinAppArgument = "microsoft-office-addin-app";

    public const string OpenFileArgument = "open-file";

    /// <summary>
    /// Used to indicate whether the program has
    /// been launched from toast notification.
    /// </summary>
    public const string OpenFromNotificationArgument = "open-from-notification";

    /// <summary>
    /// Argument for passing the URL of the shared link target.
    /// </summary>
    public const string SharedLinkFileAccountArgument = "shared-link-file-account";

    /// <summary>
    /// Argument for passing the share key of the shared link target.
    /// </summary>
    public const string SharedLinkFileKeyArgument = "shared-link-file-key";

    /// <summary>
    /// Holds FileName invormation of a shared link file
    /// </summary>
    public const string SharedLinkFileNameArgument = "shared-link-file-name";

    /// <summary>
    /// Sends an existing proc to a different exe to be opened, closes itself
    /// </summary>
    public const string MsiRedirect = "msi-app-redirect";

    /// <summary>
    /// Please go quiet and keep a log
    /// </summary>
    public const string LoggingArgument = "log-in";

    /// <summary>
    /// Clear the test registry folder of OpenFilesManager before starting
    /// </summary>
    public const string ClearOpenFilesManager = "clear-ofm";

    /// <summary>
    /// Create new file.
    /// </summary>
    public const string OpenNewFileArgument = "open-new-file";

    /// <summary>
    /// Create new file from template.
    /// </summary>
    public const string OpenTemplateFileArgument = "open-template-file";

    /// <summary>
    /// Delegates the template ElranexExcel.exe is opening to  ElranexProcessing.exe
    /// </summary>
    public const string TemplateTitleArgument = "template-title";

    /// <summary>
    /// Use this internally when creating command line arguments for a new word process.
    /// Indicates what language the new process should create the template document in.
    /// </summary>
    public const string TemplateLanguageArgument = "template-language";

    /// <summary>
    /// Create new file from user template.
    /// </summary>
    public const string OpenUserTemplateFileArgument = "open-user-template-file";

    /// <summary>
    /// Open backup of new file.
    /// </summary>
    public const string RecoverNewFileArgument = "recover-new-file";

    /// <summary>
    /// Parameter used to launch a file from TelreZo.
    /// </summary>
    public const string OpenCloudFile = "open-cloud-file";

    /// <summary>
    /// Reopens a cloud file from its backup, matching RecoverNewFileArgument for local files.
    /// </summary>
    public const string RecoverCloudFile = "recover-cloud-file";

    /// <summary>
    /// Account, name, path, key and account of a cloud file to open.
    /// </summary>
    public const string AccountId = "account-id";
    public const string CloudFileName = "cloud-file-name";
    public const string CloudFilePath = "cloud-file-path";
    public const string CloudFileKey = "cloud-file-key";
    public const string CloudFileAccount = "cloud-file-account";
    public const string XchangeCode = "xchange";
    /// <summary>
    /// Marks a process as started by the application launcher.
    /// </summary>
    public const string StartedByAppLauncher = "started-by-app-launcher";

    /// <summary>
    /// Example: "/open-file=report.docx" combines StartSymbol, name, Separator and value.
    /// </summary>
    public const string StartSymbol = "/";
    public const string Separator = "=";

    public const string OpenSharedLinkArgument = "open-shared-link";

    /// <summary>
    /// Used for restoring the app after the device was unlocked
    /// </summary>
    public const string RestoreArgument = "restore";

    /// <summary>
    ///Used to activate the app after a key purchase in the web
    /// </summary>
    public const string ActivationKeyArgument = "activation-key";


    /// <summary>
    /// Opens one version of a cloud file, named by the file-version switches below.
    /// </summary>
    public const string OpenCloudFileVersion = "open-cloud-file-version";

    public const string FileVersion = "file-version";
    public const string FileVersionAccount = "file-version-account";
    public const string FileVersionFileAccount = "file-version-file-account";
    public const string FileVersionKey = "file-version-file-key";
    public const string FileVersionFileName = "file-version-file-name";
    /// <summary>
    /// Skips the dialogs that normally follow loading a document.
    /// </summary>
    public const string SkipPostLoadDialogs = "skip-postload-dialogs";

    public const string Email = "email";

    public const string OpenFileMenuArgument = "open-filemenu";

    /// <summary>
    /// Index of the submenu to show when the file menu is opened.
    /// </summary>
    public const string OpenFileMenuSubMenuIndexArgument = "open-filemenu-submenu-index";

    public const string ShowExtendLicenseArgument = "show-extend-license";

    public const string ShowWinbackPromoArgument = "show-winback-promo";

    public const string ShowPrintArgument = "show-print";

    public const string CombineFileArgument = "combine-files";

    /// <summary>
    /// Parameter used to specify whether an operation was a part of an onDemand restore process.
    /// </summary>
    public const string TriggeredByArgument = "triggered-by";

    /// <summary>
    /// Used to indicate that the guest is being embedded in a tabs host.
    /// </summary>
    public const string EmbeddedTabSite = "session";

    /// <summary>
    /// The command-line argument/flag to use when opening the default home screen in the tabs host.
    /// </summary>
    public const string TabsHomeScreen = "open-tabs-home-screen";

    /// <summary>
    /// Process id of a guest that crashed, passed to the process taking over.
    /// </summary>
    public const string CrashedGuestProcessId = "crashed-guest-pid";

    /// <summary>
    /// Kept as fallback for scan files from browser
    /// </summary>
    public const string ScanFilesArgument = "scan-files";

    /// <summary>
    /// Extra action when skydrive App (Files app) is opened
    /// </summary>
    public const string CreateFromImageArgument = "create-from-image";

    /// <summary>
    /// Used with msoffice2007/2010 sameway option. Specifies to convert all opened documents.
    /// e.g.: DraraTor.exe /convert-from-office-documents;
    /// </summary>
    public const string ConvertFromOfficeDocumentsArgument = "convert-from-office-documents";
}
