/*
 * Turns a custom-protocol URL into a command that opens either a drive file or a shared link.
 * CreateStartupCommand checks the scheme, picks the command from the first path segment and reads
 * its query parameters. It hands them to one of two protected virtual factory methods, which a
 * subclass can override to supply other commands. The logger given at construction, which may be
 * null, is passed into each command.
 */
namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    using System;
    using System.Web;
    using Logging;

    public class StartupCommandFactory
    {
        private readonly ILogger logger;

        public StartupCommandFactory(ILogger logger)
        {
            this.logger = logger;
        }

        public StartupCommandFactory() : this(null)
        {
        }

        public ICommandLineCommand CreateStartupCommand(string url)
        {
            var uri = new Uri(url);
            if (!string.Equals("OfficeSuiteProtocol", uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(string.Format("Invalid Uri scheme:{0}", uri.Scheme), "url");
            }

            // Segments[0] must equal a command name exactly and case-sensitively, with no leading
            // slash, or the default case throws.
            var commandType = uri.Segments[0];
            switch (commandType)
            {
                case "open-drive-file":
                {
                    var q = HttpUtility.ParseQueryString(uri.Query);
                    // A parameter missing from the query comes back as null, which
                    // Uri.UnescapeDataString rejects with ArgumentNullException, so each of these
                    // five parameters is required.
                    var account = Uri.UnescapeDataString(q["account"]);
                    var fileKey = Uri.UnescapeDataString(q["file-key"]);
                    var fileAccount = Uri.UnescapeDataString(q["file-account"]);
                    var driveFolderPath = Uri.UnescapeDataString(q["file-path"]);
                    var fileName = Uri.UnescapeDataString(q["file-name"]);
                    // Only xchange is optional: when it is missing it becomes an empty string, and
                    // it is not unescaped.
                    var xchangeCode = q["xchange"] ?? string.Empty;

                    return CreateOpenDriveFileCommand(uri.Scheme, account, fileName, fileKey, driveFolderPath, fileAccount, xchangeCode);
                }
            case "open-shared-link":
                {
                    var q = HttpUtility.ParseQueryString(uri.Query);
                    var sourceAccount = Uri.UnescapeDataString(q["file-account"]);
                    var key = Uri.UnescapeDataString(q["file-key"]);
                    var fileName = Uri.UnescapeDataString(q["file-name"]);

                    return this.CreateOpenSharedLinkCommand(uri.Scheme, sourceAccount, key, fileName);
                }
            default:
                throw new ArgumentException("Unknow arguments");
            }
        }

        protected virtual ICommandLineCommand CreateOpenDriveFileCommand(string protocol, string account, string fileName, string fileKey, string filePath, string fileAccount, string xchangeCode)
        {
            return new OpenDriveFileCommand(protocol, account, fileName, fileKey, filePath, fileAccount, xchangeCode, this.logger);
        }

        protected virtual ICommandLineCommand CreateOpenSharedLinkCommand(string protocol, string fileAccount, string fileKey, string fileName)
        {
            return new OpenSharedLinkCommand(protocol, fileAccount, fileKey, fileName, this.logger);
        }
    }
}
