/*
 * Contract for supplying the closeable login dialog configuration.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
    public interface ICloseableLoginDialogConfigProvider
    {
        CloseableLoginDialogConfiguration GetCloseableLoginDialogConfig();
    }
}
