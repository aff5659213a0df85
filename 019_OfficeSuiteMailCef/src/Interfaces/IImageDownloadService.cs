/*
 * Service that downloads an image from a URL to a given destination.
 */
namespace OfficeSuite.Mail.Cef.Interfaces
{
    public interface IImageDownloadService
    {
        void DownloadImage(string url, string destination);
    }
}
