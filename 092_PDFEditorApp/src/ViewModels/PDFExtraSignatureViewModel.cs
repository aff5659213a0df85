/*
 * Signature view model that picks its image through the app's own file selector.
 */
namespace PDFEditorApp.ViewModels
{
    using MiraLor;
    using MiraLor.ViewModels;
    using PDF.Controls;
    using PDFCommon;
    using PDFCommon.ViewModels;
    using PDFEditorApp.Utils;

    public class PDFExtraSignatureViewModel : SignatureViewModel
    {
        public PDFExtraSignatureViewModel(PagedDocument document) : base(document)
        {
        }

        /// <summary>
        /// obj is not used. The dialog offers the localized image extensions and opens at the last
        /// picture location. SelectImageCore runs only when a file was chosen, so cancelling does
        /// nothing.
        /// </summary>
        protected override void SelectImage(object? obj)
        {
            var imageFilter = OfficeSuite.Localization.LocalizersRegistry.Localize("PDFInsertImageExtensions");
            FileDialogStore toOpenFileDialogStore = EldaNix.Current.LastOpenedPictureStore;
            PDFExtraFileSelector fileSelector = new PDFExtraFileSelector(
                new SelectedFilesStorage(),
                SelectFileFor.SignatureImage,
                toOpenFileDialogStore,
                imageFilter);

            if (fileSelector.TryGetFilePath(out var selectedFile))
            {
                SelectImageCore(selectedFile);
            }
        }
    }
}
