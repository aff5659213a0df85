/*
 * Wraps open, save and image file dialogs. Open returns a sequence of paths and allows multiselect
 * by default. Save and the image picker each return one path.
 */
using System.Collections.Generic;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.Utils
{
    public interface IInputOutputService
    {
        IEnumerable<string> OpenFileDialog(string defaultPath, string title, FileExtensions filter = null, bool multiselect = true);
        string SaveFileDialog(string defaultPath, string fileName, string title, FileExtensions filter = null, int? index = null);
        string OpenImageDialog(string title);
    }
}
