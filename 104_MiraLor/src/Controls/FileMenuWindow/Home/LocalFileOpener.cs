/*
 * Opens local files, cloud files and shared links by handing them to the main window when it is an
 * MSWindow. Before that, it publishes CloseFileMenuEvent through the Prism event aggregator so the
 * file menu closes. The single-item methods return true when such a window handled the request and
 * false otherwise.
 */
using System.Threading.Tasks;
using MiraLor.FileOpening;
using MiraLor.PubSubEvents;
using Prism.Events;
using Application = System.Windows.Application;

namespace MiraLor.Controls.FileMenuWindow.Home
{
    public class LocalFileOpener : ILocalFileOpener
    {
        private readonly IEventAggregator messenger;

        public LocalFileOpener(IEventAggregator messenger)
        {
            this.messenger = messenger;
        }

        public async Task OpenOrRecoverLocalFiles(IEnumerable<string> fileNames)
        {
            // The close request is published even when there is no MSWindow and nothing ends up
            // opening.
            CloseFileMenuRequest();
            List<Task> tasks = new List<Task>();
            foreach (string fileName in fileNames)
            {
                if (EldaNix.Current.MainWindow is MSWindow msWindow)
                {
                    // The opens are started together and awaited as a group; an empty list still
                    // closes the menu and completes at once.
                    tasks.Add(msWindow.OpenOrRecoverLocalFile(fileName, true));
                }
            }
            await Task.WhenAll(tasks);
        }

        public async Task<bool> OpenOrRecoverLocalFile(string filePath)
        {
            CloseFileMenuRequest();
            if (Application.Current.MainWindow is MSWindow msWindow)
            {
                await msWindow.OpenOrRecoverLocalFile(filePath, true);
                return true;
            }
            return false;
        }

        public async Task<bool> OpenOrRecoverCloudFile(DriveFile driveFile)
        {
            CloseFileMenuRequest();
            if (Application.Current.MainWindow is MSWindow msWindow)
            {
                await msWindow.OpenOrRecoverCloudFile(driveFile, null);
                return true;
            }
            return false;
        }


        public async Task<bool> OpenOrRecoverSharedLink(string account, string fileKey, string name, string ownerName, string access)
        {
            // Unlike the other methods, this one closes the menu only when an MSWindow exists.
            if (Application.Current.MainWindow is MSWindow msWindow)
            {
                this.CloseFileMenuRequest();
                SharedFile sharedFile = new SharedFile(account, fileKey, name, ownerName, access);
                await msWindow.OpenOrRecoverSharedLink(sharedFile);
                return true;
            }
            return false;
        }

        protected void CloseFileMenuRequest()
        {
            this.messenger.GetEvent<CloseFileMenuEvent>().Publish();
        }
    }
}
