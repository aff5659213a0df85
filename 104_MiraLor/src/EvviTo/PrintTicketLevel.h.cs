/*
 * Names the print ticket scope, running from None (0) through document sequence and document to
 * page (3).
 */
using WinRT;

namespace EvviTo;

[WindowsRuntimeType("EvviTo")]
[WinRTExposedType(typeof(EnumTypeDetails<PrintTicketLevel>))]
public enum PrintTicketLevel
{
    None = 0,
    FixedDocumentSequencePrintTicket = 1,
    FixedDocumentPrintTicket = 2,
    FixedPagePrintTicket = 3,
}
