namespace MiraLor
{
    /// <summary>
    /// The PDF print page's orientation values, in the order of PdfPrintViewModel's orientation list and
    /// ConvertIndexToPageOrientation: Auto, which leaves the orientation to the printer, then Portrait and Landscape.
    /// </summary>
    public enum MSPrinterOrientation
    {
        Auto = 0,
        Portrait = 1,
        Landscape = 2
    }
}
