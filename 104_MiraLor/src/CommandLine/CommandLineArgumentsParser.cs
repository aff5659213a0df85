using System;
using System.Collections.Generic;
using MiraLor.Logging;

namespace MiraLor.CommandLine
{
    /// <summary>
    /// The applications' startup argument parser: the suite's <see cref="QuareFen.Windows.CommandLine.ArgumentsParser"/>
    /// for the application's start protocols, logging to the application log. A local file that the document manager
    /// knows as a user template is handed on as the template to open rather than as a plain file.
    /// </summary>
    public class CommandLineArgumentsParser : QuareFen.Windows.CommandLine.ArgumentsParser
    {
        private readonly IUserTemplateDocumentManager userTemplateDocumentManager;

        public CommandLineArgumentsParser() : this(Array.Empty<string>())
        {
        }

        public CommandLineArgumentsParser(IEnumerable<string> protocolsNames) : base(protocolsNames, new Logger())
        {
        }

        public CommandLineArgumentsParser(IUserTemplateDocumentManager userTemplateDocumentManager) : this()
        {
            this.userTemplateDocumentManager = userTemplateDocumentManager;
        }

        public CommandLineArgumentsParser(IUserTemplateDocumentManager userTemplateDocumentManager, string protocolName) : this(new[] { protocolName })
        {
            this.userTemplateDocumentManager = userTemplateDocumentManager;
        }

        public override Dictionary<string, string> Parse(string[] args)
        {
            var result = base.Parse(args);

            if (this.userTemplateDocumentManager != null &&
                result.TryGetValue("open-file", out string fileName) &&
                this.userTemplateDocumentManager.IsUserTemplateDocument(fileName))
            {
                result.Remove("open-file");
                result["open-user-template-file"] = fileName;
            }

            return result;
        }
    }
}
