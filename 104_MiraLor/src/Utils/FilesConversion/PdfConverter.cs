using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;

namespace MiraLor.Utils.FilesConversion;

/// <summary>
/// Converter of a PDF into the office format whose extension it is given; all conversion work is in
/// the base view model.
/// </summary>
public class PdfConverter : FileConverterViewModel
{
    public PdfConverter(string destinationExtension, IBrivoViaService brivoViaService, ILogger logger, FileConvertParameters parameters) :
        base(brivoViaService, logger, parameters, destinationExtension)
    {
    }
}
