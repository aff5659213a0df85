/*
 * Startup command that opens a file in one of two ways: as a document revision marked for deletion
 * on close, or as a temporary file under a given name. The window closes when opening fails.
 */
using MiraLor.CommandLine.Commands;
using System.Threading.Tasks;
using System.Windows;

namespace PDFCommon.CommandLine.Commands
{
    public class OpenTemporaryFileCommand : IStartupCommand
    {
        private string FilePath { get; set; }

        private bool IsDocumentRevision { get; set; }

        private string TempFileName { get; set; }

        private PDFMainWindow Window { get; set; }

        public OpenTemporaryFileCommand(string filePath, bool isDocumentRevision, string tempFileName, PDFMainWindow window)
        {
            this.FilePath = filePath;
            this.IsDocumentRevision = isDocumentRevision;
            this.TempFileName = tempFileName;
            this.Window = window;
        }
               
        /// <summary>
        /// Returns the opening task itself, not the continuation, so awaiting it still surfaces the
        /// failure. The close runs separately on the synchronization context captured here. A null
        /// task closes the window at once.
        /// </summary>
        public Task Execute()
        {           
            Task task = this.OpenFile();

            if (task != null)
            {
                task.ContinueWith(
                    (Task thetask) =>
                    {
                        if (thetask.IsFaulted || thetask.IsCanceled)
                        {
                            this.Window.Close();
                        }

                        return;
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                this.Window.Close();
            }

            return task;
        }

        private Task OpenFile()
        {
            if (this.IsDocumentRevision)
            {
                // Requested before opening, so the file is marked even if the open fails.
                this.Window.DeleteFileOnClose();
                return this.Window.OpenOrRecoverLocalFile(this.FilePath, false);                
            }
            else
            {
                return this.Window.OpenTemporaryFile(this.FilePath, this.TempFileName);
            }
        }
    }
}
