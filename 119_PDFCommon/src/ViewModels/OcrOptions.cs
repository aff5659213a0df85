/*
 * Whether converting runs text recognition; Disabled is the default value.
 */
namespace PDFCommon.ViewModels
{
    internal enum OcrOptions
    {
        Disabled,
        Enabled
    }
}
