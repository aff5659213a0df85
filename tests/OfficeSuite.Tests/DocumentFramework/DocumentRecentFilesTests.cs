using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using CommunityToolkit.Mvvm.Messaging;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Logging;
using MiraLor.PubSubEvents;
using MiraLor.RecentFiles;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using QuareFen.BrivoVia;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Presentation.RecentFiles;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The recent files of the word processor, the spreadsheet and presentations, as each program's registrations join
    /// them: the window's message that it opened a local file (OfficeWindowViewModel's LocalRecentPayload) reaches the
    /// recorder through the recipient that the program's start makes, and the file is in the program's recent files list
    /// (its application's, on the same store, with the program's registered filter) when it loads again.
    /// The file synchroniser's service, which the recorder asks whether the file is in the drive's synced folder, is
    /// reached over WCF duplex named pipes, which Mono lacks: it answers as it does where the synchroniser is not running.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class DocumentRecentFilesTests
    {
        [Theory]
        [InlineData("Documents", "documents", "Report.docx")]
        [InlineData("Sheets", "sheets", "Budget.xlsx")]
        [InlineData("Slides", "slides", "Talk.pptx")]
        public async Task AnOpenedFileIsRecordedAndListedWhenTheListLoadsAgain(string program, string category, string fileName)
        {
            using (var home = new TempDataHome("recents-"))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(PathConstants.RecentFilesFileName));
                IServiceLocator locator = DocumentProgramsStartTests.Setup(program);
                locator.GetInstance<IUnityContainer>().RegisterInstance<ITelreZoIntegration>(new SynchroniserNotRunning());
                locator.GetInstance<RecentFilesMessageRecipient>();
                string file = Path.Combine(home.Folder, fileName);

                locator.GetInstance<IMessenger>().Send(new LocalRecentPayload(file));

                var brivoVia = locator.GetInstance<IBrivoViaService>();
                var filter = locator.GetInstance<IRecentFileFilter>();
                Assert.Equal(category, filter.Category);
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

        private sealed class SynchroniserNotRunning : ITelreZoIntegration
        {
            public Task<Result<SyncedFileResponce>> TryGetSyncedFileByPath(string account, string path, CancellationToken cancellationToken = default) =>
                Task.FromResult(new Result<SyncedFileResponce>(false, null));

            public Task<Result<SyncedFileResponce>> TryGetLastKnownSyncedFileByPath(string account, string path, CancellationToken cancellationToken) =>
                Task.FromResult(new Result<SyncedFileResponce>(false, null));

            public Task<Result<ProfileResponce>> IsFileInsideTelreZoSyncFolder(string filePath, CancellationToken cancellationToken = default) =>
                Task.FromResult(new Result<ProfileResponce>(false, null));

            public bool IsTelreZoInstalled() => false;

            public Task<Result<SyncPausedResponce>> TryGetTelreZoIsPaused(CancellationToken cancellationToken) =>
                Task.FromResult(new Result<SyncPausedResponce>(false, new SyncPausedResponce()));

            public Task StartTelreZo() => Task.CompletedTask;

            public Task<Result<ProfileResponce>> TryGetTelreZoProfile(CancellationToken cancellationToken = default) =>
                Task.FromResult(new Result<ProfileResponce>(false, null));

            public bool TryAddOrUpdateAutoSaveSession(string syncRoot, string filePath, string checksum) => false;

            public Task<Result<SyncedFileResponce>> TryGetSyncedFileByKey(string account, string key, CancellationToken cancellationToken) =>
                Task.FromResult(new Result<SyncedFileResponce>(false, null));
        }
    }
}
