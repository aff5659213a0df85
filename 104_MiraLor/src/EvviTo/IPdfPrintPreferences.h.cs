/*
 * Declares an internal Windows Runtime interface that groups PDF print settings: horizontal and
 * vertical DPI, a separate raster DPI, and three on-off switches. Every property can be read and
 * written.
 */
using System;
using System.Runtime.InteropServices;
using WinRT;

#pragma warning disable CS0108 // disable warnings for type hiding inherited member (keyword new is omitted)
#pragma warning disable CS0169 // disable warnings for unused event
#pragma warning disable CS0649 // disable warnings for unused fields
namespace EvviTo
{
    /// <summary>
    /// As with the other EvviTo interfaces, the Guid fixes its runtime identity and the helper type
    /// names the ABI class that marshals calls.
    /// </summary>
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.IPdfPrintPreferences))]
    [Guid("2BB1D655-6A47-50AB-A23E-ADE86AB153F6")]
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    interface IPdfPrintPreferences
    {
        int DpiX { get; set; }
        int DpiY { get; set; }
        bool OptimizeForBlackAndWhite { get; set; }
        bool PrintAsBitmap { get; set; }
        int RasterDpi { get; set; }
        bool UpscaleLowResolutionImages { get; set; }
    }
}
#pragma warning restore CS0108
#pragma warning restore CS0169
#pragma warning restore CS0649
