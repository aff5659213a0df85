/*
 * Implements IUriOpener by passing the URL to UriUtils.OpenSafe with a null second argument.
 */
namespace MiraLor.Utils
{
    public class UriOpener : IUriOpener
    {
        public void OpenSafe(string url)
        {
            UriUtils.OpenSafe(url, null);
        }
    }
}
