/*
 * Shows an indeterminate progress dialog while scanned images become a PDF. On opening, it reads
 * the source files and the horizontal and vertical DPI from CreateFileFromImageParameters, stores
 * them in fields and passes them to the main window's CreateFromImages. When that finishes, the
 * dialog requests close with a CreateFileFromImageResult holding the success flag.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.ViewModels;
using PDFCommon;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using System.Collections.Generic;

namespace PDFEditorApp.OfficeExportOverrides
{
    class CreateFileFromScannerProgressViewModel : IndeterminateProgressViewModel
    {
        private IEnumerable<string> sourceFiles;
        private double horizontalDpi;
        private double verticalDpi;

        public CreateFileFromScannerProgressViewModel() : base()
        {
            Title = OfficeSuite.Localization.LocalizersRegistry.Localize("CreateScanndPageTitle");

            Text = OfficeSuite.Localization.LocalizersRegistry.Localize("ImportingData");
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            var importParameters = parameters as CreateFileFromImageParameters;
            // Any other parameter type starts nothing and requests no close here.
            if (importParameters != null)
            {
                sourceFiles = importParameters.SourceFiles;
                horizontalDpi = importParameters.HorizontalDpi;
                verticalDpi = importParameters.VerticalDpi;
                CreateFrom(sourceFiles, horizontalDpi, verticalDpi);
            }
        }

        /// <summary>
        /// Because this is async void, OnDialogOpened returns at once; the close request is raised
        /// after the await completes.
        /// </summary>
        private async void CreateFrom(IEnumerable<string> sourceFiles, double horizontalDpi, double verticalDpi)
        {
            bool success = await PDFApplication.MainWindow.CreateFromImages(sourceFiles, horizontalDpi, verticalDpi);

            RaiseRequestClose(new CreateFileFromImageResult(success));
        }
    }
}
