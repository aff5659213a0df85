using System.Threading.Tasks;

namespace PDFCommon
{
    public partial class PDFMainWindow
    {
        /// <summary>
        /// Opens a file that the editor has just made (e.g. combined files) in this window as a new,
        /// unsaved document.
        /// </summary>
        public Task OpenTemplateFile(string filePath)
        {
            return OpenTemplateFileInSameInstance(filePath);
        }
    }
}
