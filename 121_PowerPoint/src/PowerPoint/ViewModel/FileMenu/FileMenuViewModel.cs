/*
 * Adds no members; its constructor only passes the language and about view model to
 * FileMenuWindowViewModel.
 */
using MiraLor;

namespace PowerPoint.ViewModel.FileMenu
{
    public class FileMenuViewModel : FileMenuWindowViewModel
    {
        public FileMenuViewModel(string language, FileMenuAboutViewModel aboutViewModel) : base(language, aboutViewModel)
        {
        }
    }
}
