using MiraLor.AppMode;

namespace MiraLor.Controls.FileMenuWindow.Info
{
    /// <summary>
    /// The Info page's authors: the document's authors, with the application mode that decides
    /// whether they may be edited.
    /// </summary>
    public class AuthorInfoViewModel
    {
        public AuthorInfoViewModel(AuthorsViewModel authors, IApplicationModeViewModel applicationMode)
        {
            Authors = authors;
            ApplicationMode = applicationMode;
        }

        public AuthorsViewModel Authors { get; }

        public IApplicationModeViewModel ApplicationMode { get; }
    }
}
