/*
 * A single mapping from a service FileResult into the synchronizer's CloudNode type.
 */
using OfficeSuite.BrivoVia;
using Synchronizer.Drive.Extensions;
using FileResult = OfficeSuite.BrivoVia.Data.FileResult;

namespace Synchronizer.Drive
{
    public interface IFileResultConverter
    {
        Synchronizer.Common.CloudNode ToNode(FileResult fileResult);
    }
}
