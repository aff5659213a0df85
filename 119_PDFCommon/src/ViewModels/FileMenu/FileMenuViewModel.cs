/*
 * Adapts the shared file-menu window view model for PDF use. The constructor passes all its
 * arguments to the base unchanged, and LoadSharedInfo returns the task from
 * InfoViewModel.LoadDriveFileInfo, called with false.
 */
using System.Threading.Tasks;
using MiraLor.BrivoVia;

namespace PDFCommon.ViewModels.FileMenu
{
    public class FileMenuViewModel : MiraLor.FileMenuWindowViewModel
    {
        public FileMenuViewModel(string language,
                                 MiraLor.FileMenuAboutViewModel aboutViewModel,
                                 MiraLor.BrivoVia.IUserDataLoader userDataLoader) : base(language, aboutViewModel, userDataLoader)
        {
        }

        protected override Task LoadSharedInfo(MiraLor.OfficeDocumentViewModel documentVm)
        {
            return InfoViewModel.LoadDriveFileInfo(documentVm, false);
        }
    }
}
