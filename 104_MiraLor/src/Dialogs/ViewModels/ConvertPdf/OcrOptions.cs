/*
 * Lists OCR modes for PDF conversion; Disabled is the zero default.
 */
namespace MiraLor.Dialogs.ViewModels.ConvertPdf
{
    public enum OcrOptions
    {
        Disabled,
        Enabled,
        Limited
    }

}
