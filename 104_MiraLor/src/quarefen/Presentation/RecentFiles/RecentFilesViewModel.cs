using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.FileOpening;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using OfficeSuite.BrivoVia.FileTransfer;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using QuareFen.BrivoVia;

namespace QuareFen.Presentation.RecentFiles
{
    /// <summary>
    /// The recent files list of the file menu and the start screen: the signed-in user's recents
    /// (or those kept for no user) from the recent files service, filtered by the chosen
    /// RecentsType, newest first. A signed-in user's cloud recents and favourites are fetched
    /// again before each load. Opening an entry runs the open steps, which a list that hands the
    /// file on instead of opening it overrides.
    /// </summary>
    public class RecentFilesViewModel : BindableBase
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly IRecentFileFilter filter;
        private readonly Func<User, RecentFilesService> serviceFactory;
        private RecentFilesService service;
        private RecentsType recentsType = RecentsType.AllRecents;
        private bool isBusy;
        private string title;

        protected readonly IEventAggregator messenger;
        protected readonly IHttpFileTransfer fileTransfer;
        protected readonly ITelreZoIntegration telreZoIntegration;

        public RecentFilesViewModel(IBrivoViaService brivoViaService, IRecentFileFilter filter, Func<User, RecentFilesService> serviceFactory)
        {
            this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
            this.filter = filter ?? throw new ArgumentNullException(nameof(filter));
            this.serviceFactory = serviceFactory ?? throw new ArgumentNullException(nameof(serviceFactory));
            OpenFileCommand = new DelegateCommand<RecentFileViewModel>(file => _ = OpenAsync(file));
        }

        public RecentFilesViewModel(IEventAggregator messenger, IBrivoViaService brivoViaService, IRecentFileFilter filter,
            Func<User, RecentFilesService> serviceFactory, IHttpFileTransfer fileTransfer, ITelreZoIntegration telreZoIntegration)
            : this(brivoViaService, filter, serviceFactory)
        {
            this.messenger = messenger;
            this.fileTransfer = fileTransfer;
            this.telreZoIntegration = telreZoIntegration;
        }

        public ICommand OpenFileCommand { get; }

        /// <summary>The kind of files that the list keeps (its category and extensions).</summary>
        public IRecentFileFilter Filter => filter;

        /// <summary>
        /// The file menu that shows the list, if any: it closes when a file is opened from the list.
        /// </summary>
        public MiraLor.Controls.FileMenuWindow.IFileMenu FileMenu { get; set; }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public ObservableCollection<RecentFileViewModel> Files { get; } = new ObservableCollection<RecentFileViewModel>();

        public RecentsType RecentsType
        {
            get => recentsType;
            private set => SetProperty(ref recentsType, value);
        }

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value);
        }

        /// <summary>
        /// Chooses the list that the next load fills.
        /// </summary>
        public void SetFilter(RecentsType type)
        {
            RecentsType = type;
        }

        public void Load()
        {
            _ = LoadAsync();
        }

        public async Task LoadAsync()
        {
            IsBusy = true;
            try
            {
                RecentFilesService userService = ServiceOfCurrentUser();
                if (userService.User.IsLogged)
                {
                    // Failures are logged by the service and leave the stored lists as they were.
                    RecentFilesData stored = userService.GetAllRecentFiles();
                    await userService.SyncData(stored.CloudFavoriteFiles.Changed, stored.CloudRecentFiles.Changed, CancellationToken.None);
                }

                IEnumerable<RecentFileViewModel> items = Select(userService.GetAllRecentFiles());
                Files.Clear();
                foreach (RecentFileViewModel item in items)
                {
                    Files.Add(item);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected virtual void OpenLocalFile(string filePath)
        {
            _ = OpenOrRecoverLocalFile(filePath, EldaNix.Current.MainWindow as MSWindow);
        }

        protected virtual Task OpenOrRecoverLocalFile(string filePath, MSWindow window) =>
            window?.OpenOrRecoverLocalFile(filePath) ?? Task.CompletedTask;

        protected virtual Task OpenOrRecoverCloudFile(DriveFile driveFile, MSWindow window) =>
            window?.OpenOrRecoverCloudFile(driveFile) ?? Task.CompletedTask;

        protected virtual Task OpenOrRecoverSharedLink(string fileItemAccount, string fileItemFileKey, string fileItemName, string fileItemOwnerName, string access) =>
            (EldaNix.Current.MainWindow as MSWindow)?.OpenOrRecoverSharedLink(new SharedFile(fileItemAccount, fileItemFileKey, fileItemName, fileItemOwnerName, access))
            ?? Task.CompletedTask;

        /// <summary>
        /// A local entry opens through OpenLocalFile, a drive file through OpenOrRecoverCloudFile, a shared link
        /// through OpenOrRecoverSharedLink.
        /// </summary>
        private Task OpenAsync(RecentFileViewModel file)
        {
            FileMenu?.Close();
            switch (file)
            {
                case RecentLocalFileViewModel local:
                    OpenLocalFile(local.FilePath);
                    return Task.CompletedTask;
                case RecentCloudFileViewModel cloud:
                    return OpenOrRecoverCloudFile(cloud.DriveFile, EldaNix.Current.MainWindow as MSWindow);
                case RecentSharedLinkViewModel link:
                    return OpenOrRecoverSharedLink(link.Account, link.FileKey, link.Name, link.OwnerName, link.Access);
                default:
                    return Task.CompletedTask;
            }
        }

        private IEnumerable<RecentFileViewModel> Select(RecentFilesData data)
        {
            IEnumerable<RecentFileViewModel> local = data.LocalRecentFiles.Files
                .Select(file => (RecentFileViewModel)new RecentLocalFileViewModel(file.FilePath, file.IsFavorite, file.AccessDateUtc));
            IEnumerable<RecentFileViewModel> shared = data.LocalRecentFiles.SharedFiles
                .Select(file => new RecentSharedLinkViewModel(file.Account, file.FileKey, file.FileName, file.OwnerName, file.Access,
                    file.IsFavorite, file.AccessDateUtc));
            string account = ServiceOfCurrentUser().User.Account;
            IEnumerable<RecentFileViewModel> cloud = data.CloudRecentFiles.Files
                .Select(file => new RecentCloudFileViewModel(account, true, file.Favorite, DateTimeOffset.FromUnixTimeSeconds(file.Date).UtcDateTime,
                    null, file.File));
            IEnumerable<RecentFileViewModel> all = local.Concat(shared).Concat(cloud);

            switch (RecentsType)
            {
                case RecentsType.Favorites:
                    all = all.Where(item => item.IsFavourite);
                    break;
                case RecentsType.OfficeSuite:
                    var extensions = new HashSet<string>(filter.FileOpenExtensions, StringComparer.OrdinalIgnoreCase);
                    all = all.Where(item => extensions.Contains(Path.GetExtension(item.Name) ?? string.Empty));
                    break;
            }

            return all.OrderByDescending(item => item.LastAccessDate).ToList();
        }

        /// <summary>
        /// Each user's recents are kept apart: the service is made again when another user signs
        /// in or the token changes.
        /// </summary>
        private RecentFilesService ServiceOfCurrentUser()
        {
            User user = brivoViaService.User;
            if (service is null || !service.User.IsSame(user.Account, user.Token))
            {
                service = serviceFactory(user);
            }

            return service;
        }
    }
}
