/*
 * Supplies the Save As file types, taken either from the main window's cloud save extensions or
 * from one given extension key, and split into FileType entries by FileFiltersUtils.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    public class SupportedFileTypes
    {
        readonly IEnumerable<string> fileExtensions;

        public SupportedFileTypes()
        {
            var window = (MSWindow)EldaNix.Current.MainWindow;
            fileExtensions = window.ViewModel.CloudFileSaveExtensions();
        }

        public SupportedFileTypes(string extensionKey)
        {
            fileExtensions = new List<string>() { extensionKey };
        }

        public IEnumerable<FileType> Get()
        {
            return FileFiltersUtils.SplitFilter(fileExtensions);
        }

        /// <summary>
        /// Falls back to the first type when none matches; First throws InvalidOperationException
        /// if the list is empty. Get rebuilds the list on every call.
        /// </summary>
        public FileType GetFileTypeOrDefault(string fileTypeExtension, IEqualityComparer<string> comparer)
        {
            var fileTypes = Get();
            var mathingFileType = fileTypes.FirstOrDefault(fileType => fileType.ContainsFileExtension(fileTypeExtension, comparer));
            if (mathingFileType == null)
            {
                mathingFileType = fileTypes.First();
            }
            return mathingFileType;
        }
    }
}
