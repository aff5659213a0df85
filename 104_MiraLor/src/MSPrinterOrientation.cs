namespace MiraLor
{
    /// <summary>
    /// The print dialog's orientation values: Portrait and Landscape are the 0 and 1 that FileMenuPrintViewModel's
    /// Orientation holds; Auto leaves the orientation to the printer.
    /// </summary>
    public enum MSPrinterOrientation
    {
        Portrait = 0,
        Landscape = 1,
        Auto = 2
    }
}
