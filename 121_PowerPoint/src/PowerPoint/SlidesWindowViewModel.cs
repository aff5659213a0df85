using System.Collections.Generic;
using System.Linq;
using MiraLor;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using PowerPoint.Utils;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's main-window view model: it creates the SlidesDocumentViewModel that the start
    /// commands open (SlidesStartupCommandFactory's new blank presentation), and opens and saves the extensions of
    /// SlidesSupportedExtensions.
    /// </summary>
    public class SlidesWindowViewModel : OfficeWindowViewModel
    {
        public SlidesWindowViewModel(IWindowViewModelParams windowViewModelParams) : base(windowViewModelParams)
        {
        }

        public override bool SupportsNew => true;

        /// <summary>The presentation engine prints no slides: the print page is not offered.</summary>
        protected override bool CanExecuteOpenPrint(object source) => false;

        protected internal override string DriveRecentFilesApplicationName => "slides";

        protected override OfficeDocumentViewModel CreateDocumentViewModel(DocumentViewModelDependencies dependencies)
        {
            return new SlidesDocumentViewModel(dependencies);
        }

        /// <summary>
        /// "Presentations|*.pptx;*.ppt;…|All files|*.*": the supported extensions, then the all-files filter.
        /// </summary>
        public override string FileOpenExtensions()
        {
            return "Presentations|" + string.Join(";", SaveExtensions())
                + "|" + LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");
        }

        protected internal override IEnumerable<string> SaveExtensions()
        {
            return SlidesSupportedExtensions.AllSupportedExtensions.Select(e => "*" + e);
        }
    }
}
