using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia.Contracts;

namespace MiraLor.Utils.FilesConversion;

/// <summary>
/// Converter of a PDF into the office format whose extension it is given; all conversion work is in
/// the base view model.
/// </summary>
public class PdfConverter : FileConverterViewModel, IFileConverter
{
    public PdfConverter(string destinationExtension, IBrivoViaService brivoViaService, ILogger logger, FileConvertParameters parameters) :
        base(brivoViaService, logger, parameters, destinationExtension)
    {
    }

    /// <summary>
    /// Converts as Convert does; a conversion that gives no file throws, so that the caller's error
    /// path runs.
    /// </summary>
    public async Task ConvertFile(string sourceFilePath, string targetFilePath, IBrivoVia client, string password, bool useOcr, CancellationToken token = default)
    {
        if (await Convert() == null)
            throw new NotSupportedException($"{Path.GetFileName(sourceFilePath)} was not converted to {Path.GetFileName(targetFilePath)}.");
    }
}
