using System.Collections.Generic;
using Microsoft.Win32;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.Utils
{
    /// <summary>
    /// The Win32 file dialogs behind IInputOutputService (005's RegistrationExtensions registers it);
    /// a cancelled dialog gives null.
    /// </summary>
    public class InputOutputServiceImpl : IInputOutputService
    {
        public IEnumerable<string> OpenFileDialog(string defaultPath, string title, FileExtensions filter = null, bool multiselect = true)
        {
            var dialog = new OpenFileDialog
            {
                Title = title,
                InitialDirectory = defaultPath,
                CheckFileExists = true,
                Multiselect = multiselect,
            };
            if (filter != null)
            {
                dialog.Filter = filter.ToFilter();
            }

            return dialog.ShowDialog() == true ? dialog.FileNames : null;
        }

        /// <summary>
        /// index is the 1-based filter entry chosen first.
        /// </summary>
        public string SaveFileDialog(string defaultPath, string fileName, string title, FileExtensions filter = null, int? index = null)
        {
            var dialog = new SaveFileDialog
            {
                Title = title,
                InitialDirectory = defaultPath,
                FileName = fileName,
                AddExtension = true,
            };
            if (filter != null)
            {
                dialog.Filter = filter.ToFilter();
                dialog.FilterIndex = index ?? 1;
            }

            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public string OpenImageDialog(string title)
        {
            var dialog = new OpenFileDialog
            {
                Title = title,
                CheckFileExists = true,
                Multiselect = false,
                Filter = FileExtensions.Images.ToFilter(),
            };

            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
