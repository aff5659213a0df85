/*
 * Holds the inputs for cropping: the selected page ranges and an optional crop rectangle.
 */
using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;
using System.Windows.Controls;
using PDF;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class CropDialogParameters : IDialogParameters
    {
        /// <summary>
        /// SelectedPdfCropRect is null unless a rectangle is passed. The page list is kept by
        /// reference, so later changes to it show through.
        /// </summary>
        public CropDialogParameters(List<PageRange> selectedPages, Rect? selectedPdfCropRect = null)
        {
            this.SelectedPages = selectedPages;
            SelectedPdfCropRect = selectedPdfCropRect;
        }

        public List<PageRange> SelectedPages { get; }
        
        public Rect? SelectedPdfCropRect { get; }
    }
}
