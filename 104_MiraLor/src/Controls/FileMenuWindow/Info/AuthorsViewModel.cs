using System.Threading;
using System.Threading.Tasks;
using MiraLor.Author;
using QuareFen.BrivoVia;
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Controls.FileMenuWindow.Info
{
    /// <summary>
    /// The author that a document's changes are written under: the signed-in account's name, the
    /// Windows account's name or a name of the user's own, as the author settings choose. Without a
    /// choice, the account's name is taken while signed in and the Windows name otherwise.
    /// </summary>
    public class AuthorsViewModel : ViewModelBase
    {
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private readonly IBrivoViaService brivoViaService;
        private string windowsAccountName;
        private string currentAuthor;

        /// <summary>
        /// The document whose author this is may be null when no document is open; the author does not
        /// depend on it.
        /// </summary>
        public AuthorsViewModel(IAuthorsFeed document, ISharedSettingsRepository sharedSettingsRepository, IBrivoViaService brivoViaService)
        {
            this.sharedSettingsRepository = sharedSettingsRepository;
            this.brivoViaService = brivoViaService;
            DocumentAuthors = new DocumentAuthorsViewModel(() => (document as OfficeDocumentViewModel)?.DocumentAuthors);
        }

        /// <summary>The authors that the document's own properties name.</summary>
        public DocumentAuthorsViewModel DocumentAuthors { get; }

        public bool IsInitializeFinished { get; private set; }

        public string CurrentAuthor
        {
            get => currentAuthor;
            private set => SetProperty(ref currentAuthor, value);
        }

        /// <summary>
        /// Looks the Windows account's name up once, then loads the author.
        /// </summary>
        public async Task InitialLoad()
        {
            windowsAccountName = await WindowsAccountNameCash.GetWindowsAccountName(CancellationToken.None);
            Load();
            IsInitializeFinished = true;
        }

        public void Load()
        {
            IAuthorSettings settings = sharedSettingsRepository.Read<IAuthorSettings>();
            var user = brivoViaService.User;
            bool isLogged = user?.IsLogged ?? false;

            AuthorType authorType = settings.DefaultAuthor ?? (isLogged ? AuthorType.OfficeSuite : AuthorType.Windows);
            if (authorType == AuthorType.Custom && !string.IsNullOrWhiteSpace(settings.CustomAuthorName))
                CurrentAuthor = settings.CustomAuthorName;
            else if (authorType == AuthorType.OfficeSuite && isLogged && !string.IsNullOrWhiteSpace(user.Name))
                CurrentAuthor = user.Name;
            else
                CurrentAuthor = windowsAccountName;
        }

        public void OnLogInLogOut(bool isLogged)
        {
            Load();
        }
    }
}
