/*
 * Viewer dialog service with a save-file dialog that takes a name, an extension filter and an
 * optional index.
 */
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Cef.Interfaces
{
    public interface IHtmlViewerDialogService
    {
        string SaveFileDialog(string fileName, FileExtensions filter, int? index);
    }
}
