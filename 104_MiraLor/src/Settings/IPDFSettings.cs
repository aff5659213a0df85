/*
 * PDF settings: signature count, language lists for conversion and OCR, image compression options
 * and text recognition for scans.
 */
using QuareFen.Configuration;
using System.ComponentModel;

namespace MiraLor.Settings;

public interface IPDFSettings
{
    int SignaturesCount { get; set; }

    IItemCollection<string> ConvertLanguages { get; }

    IItemCollection<string> OCRLanguages { get; }

    [DefaultValue(true)]
    bool IsCompressImagesEnabled { get; set; }

    /// <summary>
    /// Compression is on by default with a percentage of 30, while the DPI option is off by
    /// default.
    /// </summary>
    [DefaultValue(30)]
    int CompressImagesPercentage { get; set; }

    [DefaultValue(false)]
    bool IsCompressImagesDpiEnabled { get; set; }

    [DefaultValue(4)]
    int CompressImagesDpi { get; set; }

    [DefaultValue(true)]
    bool ScanRecognizeText { get; set; }
}
