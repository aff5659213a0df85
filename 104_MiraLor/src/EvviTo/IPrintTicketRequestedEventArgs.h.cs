/*
 * Declares the read-only arguments of a print ticket request. They carry which level the ticket
 * applies to, the ticket data itself and an integer sequence number that tells one request from
 * another.
 */
using System;
using System.Runtime.InteropServices;
using WinRT;
using WinRT.Interop;
using Windows.Storage.Streams;

#pragma warning disable CS0108 // disable warnings for type hiding inherited member (keyword new is omitted)
#pragma warning disable CS0169 // disable warnings for unused event
#pragma warning disable CS0649 // disable warnings for unused fields
namespace EvviTo
{
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.IPrintTicketRequestedEventArgs))]
    [Guid("E1E67501-3041-57CC-A68B-3457B3B6B759")]
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    interface IPrintTicketRequestedEventArgs
    {
        EvviTo.PrintTicketLevel CurrentPrintTicketLevel { get; }
        /// <summary>
        /// The ticket comes as a random-access stream, so a reader can seek within it instead of
        /// reading it only once from the start.
        /// </summary>
        IRandomAccessStream PrintTicket { get; }
        int Sequence { get; }
    }
}
#pragma warning restore CS0108
#pragma warning restore CS0169
#pragma warning restore CS0649
