/*
 * Opens a temporary file named on the command line once the dispatcher is idle. It calls the
 * window's DeleteFileOnClose, then opens the file either as a document revision (local open or
 * recover) or as a template. The window is closed if no task is returned, or if the task faults or
 * is canceled.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MiraLor.CommandLine.Commands;

namespace PDFApp.CommandLine.Commands
{
    public class OpenTemporaryFileCommand : IStartupCommand
    {
        MainWindow Window { get; set; }
        Dispatcher Dispatcher { get; set; }
        public bool IsDocumentRevision { get; private set; }
        public string FileName { get; private set; }

        public OpenTemporaryFileCommand(string fileName, bool isDocumentRevision, MainWindow window, Dispatcher dispatcher)
        {
            IsDocumentRevision = isDocumentRevision;
            this.Window = window;
            this.FileName = fileName;
            this.Dispatcher = dispatcher;
        }

        public void Execute()
        {
            Dispatcher.InvokeAsync(delegate
            {
                Task task = OpenFile();
                if (task != null)
                {
                    task.ContinueWith(delegate (Task thetask)
                    {
                        // The continuation runs on the captured UI synchronization context, so
                        // Window.Close executes on the dispatcher thread; a task that completes
                        // normally leaves the window open.
                        if (thetask.IsFaulted || thetask.IsCanceled)
                        {
                            Window.Close();
                        }
                        return;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    Window.Close();
                }
            }, DispatcherPriority.ApplicationIdle);
        }

        private Task OpenFile()
        {
            // This is called before either open path, so it also takes effect when opening then
            // fails.
            Window.DeleteFileOnClose();
            // IsDocumentRevision only records whether the document-revision argument key was
            // present.
            if (IsDocumentRevision)
            {
                return Window.OpenOrRecoverLocalFile(FileName, false);
            }
            else
            {
                return Window.OpenTemplateFile(FileName);
            }
        }
    }
}
