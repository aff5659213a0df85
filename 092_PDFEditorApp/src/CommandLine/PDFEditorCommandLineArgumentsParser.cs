/*
 * Lets the app start from a custom-protocol link. When the first argument is a URI with the
 * pdfextraprotocol scheme and a recognized route, it is translated into ordinary startup arguments
 * before the base parser runs; all other input is parsed unchanged. The open-app route maps to an
 * empty argument list. The open-drive-file and open-shared-link routes map to argument arrays
 * built from the link's query parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor;
using MiraLor.CommandLine;
using ArgumentsBuilder = QuareFen.Windows.CommandLine.ArgumentsBuilder;

namespace PDFEditorApp.CommandLine
{
    public class PDFEditorCommandLineArgumentsParser : CommandLineArgumentsParser
    {
        public PDFEditorCommandLineArgumentsParser(IUserTemplateDocumentManager docManager, string protocolName) : base(docManager, protocolName)
        {
        }

        public override Dictionary<string, string> Parse(string[] arguments)
        {
            Uri deepLinkUri;
            string[] commandLineArguments;
            // Only the first argument is examined; when a link is translated, any later arguments
            // are not passed on. A plain file path parses as a file URI, so it fails the scheme
            // check and goes to the base parser as is.
            if (arguments != null && arguments.Any() &&
                Uri.TryCreate(arguments[0], UriKind.RelativeOrAbsolute, out deepLinkUri) &&
                IsPdfExtraProtocol(deepLinkUri) &&
                TryConvertPdfExtraProtocolToStartupArgs(deepLinkUri, out commandLineArguments))
            {
                return base.Parse(commandLineArguments);
            }

            return base.Parse(arguments);
        }

        private bool IsPdfExtraProtocol(Uri uri)
        {
            try
            {
                // Uri.Scheme throws InvalidOperationException for a relative URI, which TryCreate
                // can produce here; the catch turns that into false.
                return string.Equals("pdfextraprotocol", uri.Scheme, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        private bool TryConvertPdfExtraProtocolToStartupArgs(Uri uri, out string[] startupArgs)
        {
            startupArgs = null;

            // The route is the first path segment, matched exactly. A segment with a trailing
            // slash, such as "open-app/", matches no case.
            string uriPath = uri.Segments[0];
            switch (uriPath)
            {
                case "open-app":
                    startupArgs = new string[0];
                    break;
                case "open-drive-file":
                    // ParseQueryString already URL-decodes the values, and UnescapeDataString
                    // decodes them again. A missing parameter gives null, and UnescapeDataString
                    // then throws ArgumentNullException, which is not caught in this method.
                    var queryParams = System.Web.HttpUtility.ParseQueryString(uri.Query);
                    string fileAccount = Uri.UnescapeDataString(queryParams["account"]);
                    string fileKey = Uri.UnescapeDataString(queryParams["file-key"]);
                    // In this route "account" fills the account argument, while "file-account"
                    // fills the owner's email.
                    string fileOwnerUserEmail = Uri.UnescapeDataString(queryParams["file-account"]);
                    string fileFolderPath = Uri.UnescapeDataString(queryParams["file-path"]);
                    string fileName = Uri.UnescapeDataString(queryParams["file-name"]);
                    string fileXChange = Uri.UnescapeDataString(queryParams["xchange"]);

                    // The builder takes the key first, then the account, which is a different
                    // order from the one in which the values were read.
                    startupArgs = ArgumentsBuilder.GetOpenCloudFileArgumentsCollection(
                        fileKey,
                        fileAccount,
                        fileName,
                        fileFolderPath,
                        fileOwnerUserEmail,
                        fileXChange);
                    break;
                case "open-shared-link":
                    var sharedLinkQueryParams = System.Web.HttpUtility.ParseQueryString(uri.Query);
                    // Here "file-account" is the account passed on, unlike in open-drive-file,
                    // where it holds the owner's email.
                    string sharedFileAccount = Uri.UnescapeDataString(sharedLinkQueryParams["file-account"]);
                    string sharedFileKey = Uri.UnescapeDataString(sharedLinkQueryParams["file-key"]);
                    string sharedFileName = Uri.UnescapeDataString(sharedLinkQueryParams["file-name"]);

                    startupArgs = ArgumentsBuilder.GetOpenSharedLinkArgumentsCollection(
                        sharedFileAccount,
                        sharedFileKey,
                        sharedFileName);
                    break;
            }

            // True for every recognized route, including open-app's empty array, since only null
            // means failure; an unknown route returns false.
            return startupArgs != null;
        }
    }
}
