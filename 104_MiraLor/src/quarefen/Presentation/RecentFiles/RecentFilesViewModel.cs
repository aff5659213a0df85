using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using Prism.Mvvm;
using QuareFen.BrivoVia;

namespace QuareFen.Presentation.RecentFiles
{
    /// <summary>
    /// The recent files list of the file menu and the start screen: the signed-in user's recents
    /// (or those kept for no user) from the recent files service, filtered by the chosen
    /// RecentsType, newest first. A signed-in user's cloud recents and favourites are fetched
    /// again before each load.
    /// </summary>
    public class RecentFilesViewModel : BindableBase
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly IRecentFileFilter filter;
        private readonly Func<User, RecentFilesService> serviceFactory;
        private RecentFilesService service;
        private RecentsType recentsType = RecentsType.AllRecents;
        private bool isBusy;

        public RecentFilesViewModel(IBrivoViaService brivoViaService, IRecentFileFilter filter, Func<User, RecentFilesService> serviceFactory)
        {
            this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
            this.filter = filter ?? throw new ArgumentNullException(nameof(filter));
            this.serviceFactory = serviceFactory ?? throw new ArgumentNullException(nameof(serviceFactory));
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

        private IEnumerable<RecentFileViewModel> Select(RecentFilesData data)
        {
            IEnumerable<RecentFileViewModel> local = data.LocalRecentFiles.Files
                .Select(file => (RecentFileViewModel)new RecentLocalFileViewModel(file.FilePath, file.IsFavorite, file.AccessDateUtc));
            IEnumerable<RecentFileViewModel> shared = data.LocalRecentFiles.SharedFiles
                .Select(file => new RecentSharedLinkViewModel(file.Account, file.FileKey, file.FileName, file.OwnerName, file.Access,
                    file.IsFavorite, file.AccessDateUtc));
            IEnumerable<RecentFileViewModel> all = local.Concat(shared);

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
            if (service is null || !service.User.IsSame(user.Account) || service.User.Token != user.Token)
            {
                service = serviceFactory(user);
            }

            return service;
        }
    }
}
