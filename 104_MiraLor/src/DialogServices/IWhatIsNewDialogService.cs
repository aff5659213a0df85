/*
 * Shows the what's-new dialog for a page given as a URL string.
 */
namespace MiraLor.DialogServices
{
    public interface IWhatIsNewDialogService
    {
        void ShowWhatIsNew(string url);
    }
}
