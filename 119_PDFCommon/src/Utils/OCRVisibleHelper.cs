/*
 * Decides whether OCR is offered and exposes the answer as a WPF Visibility: it is unavailable
 * only for the PDF editor product in Premium mode without Ultimate.
 */
using MiraLor.Utils.Products;
using System.Windows;

namespace PDFCommon.Utils
{
    public static class OCRVisibleHelper
    {
        public static Visibility OCRVisibility
        {
            get => OCRAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        public static bool OCRAvailable
        {
            get => 
                !ProductIdentifier.IsPdfEditor ||
                MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsUltimate ||
                !MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremium;
        }
    }
}
