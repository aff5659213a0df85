/*
 * Adds no behaviour of its own: the constructor passes the service, logger, parameters and
 * destination extension on to FileConverterViewModel.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using OfficeSuite;

namespace MiraLor.Utils.FilesConversion;

public class AppleIWorkFilesConverter : FileConverterViewModel
{
    public AppleIWorkFilesConverter(string destinationExtension, IBrivoViaService brivoViaService, ILogger logger, FileConvertParameters parameters) :
        base(brivoViaService, logger, parameters, destinationExtension)
    {
    }
}
