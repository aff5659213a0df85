/*
 * File storage whose folder is named SelectedFiles; all other behaviour comes from FileStorage.
 */
using PDFCommon.Utils;

namespace PDFEditorApp.Utils
{
    public class SelectedFilesStorage : FileStorage
    {
        public override string Folder => "SelectedFiles";
    }
}
