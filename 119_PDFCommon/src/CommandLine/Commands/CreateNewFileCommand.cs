using System.Threading.Tasks;
using MiraLor.CommandLine.Commands;

namespace PDFCommon.CommandLine.Commands
{
    /// <summary>
    /// A start command that creates a new document in the window; each subclass says from what.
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
            return this.Create();
        }

        protected abstract Task Create();
    }
}
