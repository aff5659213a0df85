/*
 * Builds the startup switches used to launch or relaunch the application. Each method picks a set
 * of switch names and hands them to ArgumentFormatter. A switch with a value goes through
 * FormatWithQuotes or FormatWithoutQuotes with its name and value, and a bare flag goes through
 * Format with its name alone. The pieces are then passed in a fixed order to Format, or returned
 * as an array. The names match the keys that StartupArgumentsFactoryBase and
 * CommandLineFileKeyExtractor look up after ArgumentsParser turns the command line back into a
 * dictionary, so renaming a switch here means renaming its lookup there.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Windows.CommandLine
{
    /// <summary>
    /// Provides functionality for creating properly formatted application startup arguments.
    /// </summary>
    public static class ArgumentsBuilder
    {
        /// <summary>
        /// Creates arguments that can be used to restart an application and pass the identifier of the
        /// main/shell application window (that is expected to shutdown) as a parameter.
        /// </summary>
        /// <param name="processId">The identifier of the main/shell application process.</param>
        /// <returns>Arguments that can be used to start the application.</returns>
        public static string GetApplicationRestoreArguments(int processId)
        {
            // The process id becomes a plain decimal string, for example 4242 gives "4242".
            // StartupArgumentsFactoryBase reads the "restore" value with int.Parse, so anything
            // other than an integer here would throw when the arguments are turned into commands.
            return ArgumentFormatter.FormatWithQuotes("restore", processId.ToString());
        }

        /// <summary>
        /// This overload has no exchange code and no started-by-app-launcher flag.
        /// CommandLineFileKeyExtractor builds a CloudFileKey only when account-id,
        /// cloud-file-account and cloud-file-key are all present, so all three values must be
        /// passed together.
        /// </summary>
        public static string GetOpenCloudFileArguments(string fileKey, string currentAccount, string fileName, string cloudFilePath, string fileKeyAccount)
        {
            // A bare flag with no value. Its presence as a key is what selects the cloud-file
            // branch in StartupArgumentsFactoryBase and in CommandLineFileKeyExtractor.
            var openCloudFile = ArgumentFormatter.Format("open-cloud-file");

            var cloudFileKey = ArgumentFormatter.FormatWithQuotes("cloud-file-key", fileKey);

            var accountId = ArgumentFormatter.FormatWithQuotes("account-id", currentAccount);

            var cloudFileName = ArgumentFormatter.FormatWithQuotes("cloud-file-name", fileName);

            var cloudFilePathArgument = ArgumentFormatter.FormatWithQuotes("cloud-file-path", cloudFilePath);

            var cloudFileAccount = ArgumentFormatter.FormatWithQuotes("cloud-file-account", fileKeyAccount);

            return ArgumentFormatter.Format(openCloudFile, cloudFileKey, accountId, cloudFileName, cloudFilePathArgument, cloudFileAccount);
        }

        /// <summary>
        /// Takes the same parameters as the string overload below, but returns each piece as a
        /// separate array element and formats the values with FormatWithoutQuotes instead of
        /// FormatWithQuotes.
        /// </summary>
        public static string[] GetOpenCloudFileArgumentsCollection(string fileKey, string currentAccount, string fileName, string cloudFilePath, string fileKeyAccount, string xchangeCode)
        {
            var openCloudFile = ArgumentFormatter.Format("open-cloud-file");

            var cloudFileKey = ArgumentFormatter.FormatWithoutQuotes("cloud-file-key", fileKey);

            var accountId = ArgumentFormatter.FormatWithoutQuotes("account-id", currentAccount);

            var cloudFileName = ArgumentFormatter.FormatWithoutQuotes("cloud-file-name", fileName);

            var cloudFilePathArgument = ArgumentFormatter.FormatWithoutQuotes("cloud-file-path", cloudFilePath);

            var cloudFileAccount = ArgumentFormatter.FormatWithoutQuotes("cloud-file-account", fileKeyAccount);

            var xchange = ArgumentFormatter.FormatWithoutQuotes("xchange", xchangeCode);

            // Only the two overloads that take an exchange code append this flag, and it always
            // goes last.
            var startedByAppLauncher = ArgumentFormatter.Format("started-by-app-launcher");

            return new[] { openCloudFile, cloudFileKey, accountId, cloudFileName, cloudFilePathArgument, cloudFileAccount, xchange, startedByAppLauncher };
        }

        /// <summary>
        /// Emits the same switches in the same order as the collection overload above, but quoted
        /// and combined through Format into one string.
        /// </summary>
        public static string GetOpenCloudFileArguments(string fileKey, string currentAccount, string fileName, string cloudFilePath, string fileKeyAccount, string xchangeCode)
        {
            var openCloudFile = ArgumentFormatter.Format("open-cloud-file");

            var cloudFileKey = ArgumentFormatter.FormatWithQuotes("cloud-file-key", fileKey);

            var accountId = ArgumentFormatter.FormatWithQuotes("account-id", currentAccount);

            var cloudFileName = ArgumentFormatter.FormatWithQuotes("cloud-file-name", fileName);

            var cloudFilePathArgument = ArgumentFormatter.FormatWithQuotes("cloud-file-path", cloudFilePath);

            var cloudFileAccount = ArgumentFormatter.FormatWithQuotes("cloud-file-account", fileKeyAccount);

            var xchange = ArgumentFormatter.FormatWithQuotes("xchange", xchangeCode);

            var startedByAppLauncher = ArgumentFormatter.Format("started-by-app-launcher");

            return ArgumentFormatter.Format(openCloudFile, cloudFileKey, accountId, cloudFileName, cloudFilePathArgument, cloudFileAccount, xchange, startedByAppLauncher);
        }

        public static string GetOpenTemplateFileArguments(string templateFile, string templateTitle, string templateLanguage)
        {
            // The template path is the value of open-template-file itself. The factory reads the
            // title and language with TryGetValue, so when they are missing it passes null rather
            // than failing.
            var openTemplateFile = ArgumentFormatter.FormatWithQuotes("open-template-file", templateFile);
            var title = ArgumentFormatter.FormatWithQuotes("template-title", templateTitle);
            var language = ArgumentFormatter.FormatWithQuotes("template-language", templateLanguage);

            return ArgumentFormatter.Format(openTemplateFile, title, language);
        }

        /// <summary>
        /// The array counterpart of GetOpenSharedLinkArguments, with unquoted values in separate
        /// elements.
        /// </summary>
        public static string[] GetOpenSharedLinkArgumentsCollection(string fileAccount, string fileKey, string fileName)
        {
            var openSharedLink = ArgumentFormatter.Format("open-shared-link");

            var sharedLinkFileAccount = ArgumentFormatter.FormatWithoutQuotes("shared-link-file-account", fileAccount);

            var sharedLinkFileKey = ArgumentFormatter.FormatWithoutQuotes("shared-link-file-key", fileKey);

            var sharedLinkFileName = ArgumentFormatter.FormatWithoutQuotes("shared-link-file-name", fileName);

            return new[] { openSharedLink, sharedLinkFileAccount, sharedLinkFileKey, sharedLinkFileName };
        }

        /// <summary>
        /// The factory picks the shared-link command when open-shared-link is present. The
        /// extractor needs only the account and key and ignores the file name.
        /// </summary>
        public static string GetOpenSharedLinkArguments(string fileAccount, string fileKey, string fileName)
        {
            var openSharedLink = ArgumentFormatter.Format("open-shared-link");

            var sharedLinkFileAccount = ArgumentFormatter.FormatWithQuotes("shared-link-file-account", fileAccount);

            var sharedLinkFileKey = ArgumentFormatter.FormatWithQuotes("shared-link-file-key", fileKey);

            var sharedLinkFileName = ArgumentFormatter.FormatWithQuotes("shared-link-file-name", fileName);

            return ArgumentFormatter.Format(openSharedLink, sharedLinkFileAccount, sharedLinkFileKey, sharedLinkFileName);
        }

        /// <summary>
        /// Returned on its own. CommandLineFileKeyExtractor maps open-document-revision to a
        /// LocalFileKey for this path.
        /// </summary>
        public static string GetOpenDocumentRevisionArguments(string filePath)
        {
            var openDocumentRevision = ArgumentFormatter.FormatWithQuotes("open-document-revision"
                , filePath);
                
            return openDocumentRevision;
        }

        public static string GetOpenTemporaryFileArguments(string filePath)
        {
            // The factory reacts to the open-temporary-file key and receives the whole dictionary,
            // so any companion switches travel with it.
            return ArgumentFormatter.FormatWithQuotes("open-temporary-file", filePath);
        }

        public static string GetOpenTemporaryFileArguments(string filePath, string tempFileName)
        {
            var openTempFile = ArgumentFormatter.FormatWithQuotes("open-temporary-file", filePath);

            var temporaryFileName = ArgumentFormatter.FormatWithQuotes("temp-file-name", tempFileName);

            // temp-file-name is placed after the path switch so that both reach the factory's
            // temporary-file hook in the same dictionary.
            return ArgumentFormatter.Format(openTempFile, temporaryFileName);
        }

        public static string GetCreateNewFileFromScannerArguments(IEnumerable<string> sourceFiles, double horizontalDpi, double verticalDpi, bool shouldRecognizeText, IEnumerable<string> recognizeTextLanguages)
        {
            // The paths are joined with ';', so ["a.png","b.png"] gives "a.png;b.png". A null
            // sourceFiles throws in ToArray before anything is formatted.
            string allScannedSourceFiles = string.Join(";", sourceFiles.ToArray());

            var scannedSourceFile = ArgumentFormatter.FormatWithQuotes("scanned-source-file", allScannedSourceFiles);

            // double.ToString uses the current culture, so 96.5 can come out as "96,5" depending
            // on the machine's settings.
            var scannedSourceFileHorizontalDpi =
                ArgumentFormatter.FormatWithQuotes("scanned-source-file-horizontal-dpi", horizontalDpi.ToString());

            var scannedSourceFileVerticalDpi =
                ArgumentFormatter.FormatWithQuotes("scanned-source-file-vertical-dpi", verticalDpi.ToString());

            // bool.ToString yields "True" or "False".
            var shouldRecognizeTextArg = ArgumentFormatter.FormatWithQuotes("should-recognize-text", shouldRecognizeText.ToString());

            // When recognizeTextLanguages is null, this stays an empty string and is still passed
            // to Format as the last piece.
            var recognizeTextLanguagesArg = string.Empty;
            if (recognizeTextLanguages != null)
            {
                // This reuses the local that held the file list. That is safe because
                // scannedSourceFile was already built from it. For example, ["en","de"] gives
                // "en;de".
                allScannedSourceFiles = string.Join(";", recognizeTextLanguages.ToArray());
                recognizeTextLanguagesArg = ArgumentFormatter.FormatWithQuotes("recognize-text-languages", allScannedSourceFiles);
            }

            return ArgumentFormatter.Format(scannedSourceFile, scannedSourceFileHorizontalDpi, scannedSourceFileVerticalDpi, shouldRecognizeTextArg, recognizeTextLanguagesArg);
        }

        public static string GetCreateNewFileFromClipboardArguments()
        {
            return ArgumentFormatter.Format("clipboard");
        }

        public static string GetCreateNewFileWithBlankPageArguments(double width, double height)
        {
            var blankPage = ArgumentFormatter.Format("blank-page");

            // Width and height go through the culture-dependent double.ToString, just like the
            // scanner DPI values.
            var blankPageWidth = ArgumentFormatter.FormatWithQuotes("blank-page-width", width.ToString());

            var blankPageHeight = ArgumentFormatter.FormatWithQuotes("blank-page-height", height.ToString());

            return ArgumentFormatter.Format(blankPage, blankPageWidth, blankPageHeight);
        }

        /// <summary>
        /// The extractor requires file-version-account, file-version-file-account,
        /// file-version-file-key and file-version to build a versioned CloudFileKey. The file name
        /// is passed along but is not needed there.
        /// </summary>
        public static string GetOpenCloudFileRevisionArguments(string account, string fileAccount, string fileKey,
            string version, string fileName)
        {
            string openCloudFileVersion = ArgumentFormatter.Format("open-cloud-file-version");

            string fileVersionAccount = ArgumentFormatter.FormatWithQuotes("file-version-account",
                account);

            string fileVersionFileAccount =
                ArgumentFormatter.FormatWithQuotes("file-version-file-account", fileAccount);

            string fileVersionFileKey =
                ArgumentFormatter.FormatWithQuotes("file-version-file-key", fileKey);

            string fileVersion = ArgumentFormatter.FormatWithQuotes("file-version", version);

            string fileVersionFileName =
                ArgumentFormatter.FormatWithQuotes("file-version-file-name", fileName);

            return ArgumentFormatter.Format(openCloudFileVersion, fileVersionAccount, fileVersionFileAccount,
                fileVersionFileKey, fileVersion, fileVersionFileName);
        }

        /// <summary>
        /// Produces only the account and exchange-code pair, without the log-in flag.
        /// GetSignInCommandArguments wraps it.
        /// </summary>
        public static string GetSignInArguments(string account, string xchangeCode)
        {
            var accountId = ArgumentFormatter.FormatWithQuotes("account-id", account);

            var xchange = ArgumentFormatter.FormatWithQuotes("xchange", xchangeCode);

            return ArgumentFormatter.Format(accountId, xchange);
        }

        public static string GetSignInCommandArguments(string account, string xchangeCode)
        {
            var logIn = ArgumentFormatter.Format("log-in");

            // The factory throws ArgumentException when log-in appears without both account-id and
            // xchange, so the flag is always built together with this pair.
            var signInArgs = GetSignInArguments(account, xchangeCode);

            return ArgumentFormatter.Format(logIn, signInArgs);
        }

        public static string GetOpenLocalFileArguments(string filePath)
        {
            return ArgumentFormatter.FormatWithQuotes("open-file", filePath);
        }

        public static string GetOpenLocalFileFromNotificationArguments(string filePath)
        {
            // Same path switch as GetOpenLocalFileArguments, followed by a bare
            // open-from-notification flag.
            return ArgumentFormatter.Format(
                ArgumentFormatter.FormatWithQuotes("open-file", filePath),
                ArgumentFormatter.Format("open-from-notification"));
        }

        public static string GetOpenLocalFileArguments(string filePath, string extraAction)
        {
            var openLocalFile = ArgumentFormatter.FormatWithQuotes("open-file", filePath);

            // The path is quoted but the extra action is not.
            var extraArguments = ArgumentFormatter.FormatWithoutQuotes("extra-action", extraAction);

            return ArgumentFormatter.Format(openLocalFile, extraArguments);
        }

        public static string GetOpenTemporatyFileArguments(string filePath, string extraAction)
        {
            var openLocalFile = ArgumentFormatter.FormatWithQuotes("open-temporary-file", filePath);

            // Mirrors the local-file overload above, but uses the open-temporary-file switch for
            // the path.
            var extraArguments = ArgumentFormatter.FormatWithoutQuotes("extra-action", extraAction);

            return ArgumentFormatter.Format(openLocalFile, extraArguments);
        }

        public static string GetActivationKeyArguments(string key)
        {
            return ArgumentFormatter.FormatWithQuotes("activation-key", key);
        }

        public static string GetOpenNewFileArguments()
        {
            return ArgumentFormatter.Format("open-new-file");
        }

        /// <summary>
        /// Order is the optional skip flag, then log-in with account-id and xchange, then email,
        /// then open-new-file. When the factory finds email, it calls the three-parameter sign-in
        /// hook.
        /// </summary>
        public static string GetOpenNewFileArguments(bool skipPostLoadDialogs, string account, string exchangeCode, string email)
        {
            List<string> arguments = new List<string>();

            if (skipPostLoadDialogs)
            {
                arguments.Add(GetSkipPostLoadDialogsCommandArguments());
            }

            arguments.Add(GetSignInCommandArguments(account, exchangeCode));
            arguments.Add(ArgumentFormatter.FormatWithQuotes("email", email));
            arguments.Add(GetOpenNewFileArguments());

            return FormatArguments(arguments.ToArray());
        }

        /// <summary>
        /// Same as the overload above without the sign-in and email parts. open-new-file has the
        /// highest priority among content switches in the factory.
        /// </summary>
        public static string GetOpenNewFileArguments(bool skipPostLoadDialogs)
        {
            List<string> arguments = new List<string>();

            if (skipPostLoadDialogs)
            {
                arguments.Add(GetSkipPostLoadDialogsCommandArguments());
            }

            arguments.Add(GetOpenNewFileArguments());

            return FormatArguments(arguments.ToArray());
        }

        /// <summary>
        /// A public pass-through so callers can combine pieces returned by the other methods, as
        /// both GetOpenNewFileArguments overloads do.
        /// </summary>
        public static string FormatArguments(params string[] arguments)
        {
            return ArgumentFormatter.Format(arguments);
        }

        public static string GetOpenFileMenuArguments(string fileMenuItem)
        {
            return ArgumentFormatter.FormatWithQuotes("open-filemenu", fileMenuItem);
        }

        public static string GetOpenFileMenuSubMenuArguments(string fileMenuItem, string subMenuIndex)
        {
            var openFileMenu = ArgumentFormatter.FormatWithQuotes("open-filemenu", fileMenuItem);
            // The submenu index goes unquoted next to the quoted menu item.
            var openFileMenuSubMenu = ArgumentFormatter.FormatWithoutQuotes("open-filemenu-submenu-index", subMenuIndex);

            return ArgumentFormatter.Format(openFileMenu, openFileMenuSubMenu);
        }

        public static string GetConvertFromOfficeDocumentsArguments()
        {
            return ArgumentFormatter.Format("convert-from-office-documents");
        }

        public static string GetCreateFromImageArguments()
        {
            return ArgumentFormatter.Format("create-from-image");
        }

        public static string GetScanFilesArguments()
        {
            return ArgumentFormatter.Format("scan-files");
        }

        public static string GetCombineFilesArguments(IEnumerable<string> filesToCombine)
        {
            // The paths are joined with '|', so ["a.pdf","b.pdf"] gives "a.pdf|b.pdf". An empty
            // sequence gives an empty value, and a null sequence throws ArgumentNullException from
            // string.Join.
            var files = string.Join("|", filesToCombine);
                
            return ArgumentFormatter.FormatWithQuotes("combine-files", files);
        }

        public static string GetRecoverNewFileArguments(string filePath)
        {
            // Read back both by the factory's recover-new-file hook and by the extractor, which
            // turns it into a NewFileKey.
            return ArgumentFormatter.FormatWithQuotes("recover-new-file", filePath);
        }

        /// <summary>
        /// Private, and used only by the two GetOpenNewFileArguments overloads that take
        /// skipPostLoadDialogs.
        /// </summary>
        private static string GetSkipPostLoadDialogsCommandArguments()
        {
            return ArgumentFormatter.Format("skip-postload-dialogs");
        }    
    }
}
