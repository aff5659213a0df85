using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using CommunityToolkit.Mvvm.Messaging;
using MiraLor;
using MiraLor.Logging;
using MiraLor.PubSubEvents;
using MiraLor.RecentFiles;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using OfficeSuite.Tests.DocumentFramework;
using QuareFen.BrivoVia;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Presentation.RecentFiles;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The word processor's recent files, as its registrations join them: the window's message that it opened a local
    /// file (OfficeWindowViewModel's LocalRecentPayload) reaches the recorder through the recipient that the start
    /// makes, and the file is in the recent files list (the application's, on the same store) when it loads again.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class WordRecentFilesTests
    {
        [Fact]
        public async Task AnOpenedFileIsRecordedAndListedWhenTheListLoadsAgain()
        {
            using (var home = new TempDataHome("word-recents-"))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(PathConstants.RecentFilesFileName));
                IServiceLocator locator = DocumentProgramsStartTests.Setup("Documents");
                locator.GetInstance<RecentFilesMessageRecipient>();
                string file = Path.Combine(home.Folder, "Report.docx");

                locator.GetInstance<IMessenger>().Send(new LocalRecentPayload(file));

                var brivoVia = locator.GetInstance<IBrivoViaService>();
                var filter = new RecentFileFilter("documents");
                filter.AddSupportedExtensions(global::WordApp.Utils.DocumentsSupportedExtensions.AllSupportedExtensions);
                var repository = locator.GetInstance<IRecentFilesRepository>();
                var list = new RecentFilesViewModel(brivoVia, filter, user => new RecentFilesService(user, repository, brivoVia, filter, new Logger()));
                for (int attempt = 0; attempt < 100 && list.Files.Count == 0; attempt++)
                {
                    await Task.Delay(100);
                    await list.LoadAsync();
                }

                Assert.Equal(file, ((RecentLocalFileViewModel)Assert.Single(list.Files)).FilePath);
                repository.Dispose();
            }
        }
    }
}
