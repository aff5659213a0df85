/*
 * Declares the PST import service: opening a PST file, returning the root of its folder tree,
 * counting items for an import context, and importing them with progress reports and cancellation.
 */
using OfficeSuite.Organizer.Core.Tasks;
using System.Threading;

namespace OfficeSuite.Organizer.Import.Pst
{
    public interface IPstImportService
    {
        bool OpenPstFile();

        IPstImportFolder GetFolders();

        uint GetItemsCount(PstImportContext context, CancellationToken cancellationToken);

        void Import(PstImportContext context, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken);
    }
}
