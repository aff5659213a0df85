using System.Threading.Tasks;
using MiraLor.CommandLine.Commands;

namespace PDFCommon.CommandLine.Commands
{
    /// <summary>
    /// A start that creates the window's document (from the clipboard, a blank page, scanned
    /// images) instead of opening a file.
    /// </summary>
    public abstract class CreateNewFileCommand : IStartupCommand
    {
        protected readonly PDFMainWindow window;

        protected CreateNewFileCommand(PDFMainWindow window)
        {
            this.window = window;
        }

        public Task Execute()
        {
            return Create();
        }

        protected abstract Task Create();
    }
}
