/*
 * Startup command that creates a new document with a blank page of the given width and height, and
 * closes the window if the main window reports that creation failed.
 */
using System.Threading.Tasks;
using PDFCommon;
using PDFCommon.CommandLine.Commands;
using PDFEditorApp.Controls;

namespace PDFEditorApp.CommandLine.Commands
{
    public class CreateNewFileWithBlankPageCommand : CreateNewFileCommand
    {
        private readonly double width;
        private readonly double height;

        public CreateNewFileWithBlankPageCommand(PDFCommon.PDFMainWindow window, double width, double height) : base(window)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The async void helper is started and not awaited, so the completed task returned here
        /// says nothing about whether creation finished or succeeded.
        /// </summary>
        protected override Task Create()
        {
            this.Create(this.width, this.height);
            return Task.CompletedTask;
        }

        private async void Create(double width, double height)
        {
            if (!await PDFCommon.PDFApplication.MainWindow.CreateWithBlankPage(width, height))
            {
                this.window.Close();
            }
        }
    }
}
