/*
 * Abstracts where the win-back configuration comes from, behind one getter method.
 */
namespace OfficeSuite.TagManager.PDFExtra.WinBack
{
    public interface IWinBackConfigProvider
    {
        WinBackConfiguration GetWinBackConfig();
    }
}
