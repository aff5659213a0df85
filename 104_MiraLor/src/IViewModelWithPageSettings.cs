/*
 * Contract for printing: it builds a print ticket per fixed page, maps a sequence number to a page
 * index, and signals print completion.
 */
using System.Printing;
using System.Windows.Documents;

namespace MiraLor
{
    public interface IViewModelWithPageSettings
    {
        PrintTicket CreatePrintTicketForPage(FixedPage fixedPage, int pageIdx);

        int GetPageIndexBySequence(int sequence);

        void PrintCompleted();
    }
}
