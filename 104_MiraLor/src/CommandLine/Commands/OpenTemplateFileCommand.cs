using System;
using System.Threading.Tasks;
using MiraLor.FileOpening;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Opens a new document from one of the program's templates, keeping the template's name for
    /// the reports of the first save; a failure is logged and the window is closed.
    /// </summary>
    public class OpenTemplateFileCommand : IStartupCommand
    {
        private readonly TemplateFile templateFile;
        private readonly MSWindow window;
        private readonly ILogger logger;

        public OpenTemplateFileCommand(TemplateFile templateFile, MSWindow window, ILogger logger)
        {
            this.templateFile = templateFile;
            this.window = window;
            this.logger = logger;
        }

        public async Task Execute()
        {
            try
            {
                await window.ViewModel.Document.OpenTemplateFile(templateFile.Path, templateFile.TemplateFileName);
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
                window.Close();
            }
        }
    }
}
