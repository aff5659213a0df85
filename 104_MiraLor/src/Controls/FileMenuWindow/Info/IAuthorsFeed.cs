/*
 * Exposes one read-only Authors property of type AuthorsViewModel.
 */
namespace MiraLor.Controls.FileMenuWindow.Info
{
    public interface IAuthorsFeed
    {
        AuthorsViewModel Authors { get; }
    }
}
