/*
 * Save-as view model contract with a settable file name, a settable selected file type and an
 * observable FileTypes collection.
 */
using System.Collections.ObjectModel;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    public interface ISaveAsViewModel
    {
        string FileName { get; set; }
        FileType SelectedFileType { get; set; }
        ObservableCollection<FileType> FileTypes { get; }
    }
}
