using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Opens a new document from one of the user's own template files; a failure is logged and the
    /// window is closed.
    /// </summary>
    public class OpenUserTemplateCommand : IStartupCommand
    {
        private readonly string templateFilePath;
        private readonly MSWindow window;
        private readonly ILogger logger;

        public OpenUserTemplateCommand(string templateFilePath, MSWindow window, ILogger logger)
        {
            this.templateFilePath = templateFilePath;
            this.window = window;
            this.logger = logger;
        }

        public async Task Execute()
        {
            try
            {
                await window.ViewModel.Document.OpenUserTemplateFile(templateFilePath);
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
                window.Close();
            }
        }
    }
}
