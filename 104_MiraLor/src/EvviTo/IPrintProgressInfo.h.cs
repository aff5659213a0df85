/*
 * Declares an internal Windows Runtime interface for reporting print progress. It holds current
 * document, page and per-document page counters, a job id, a package status and an overall page
 * total, and each of these can be set.
 */
using System;
using System.Runtime.InteropServices;
using WinRT;

#pragma warning disable CS0108 // disable warnings for type hiding inherited member (keyword new is omitted)
#pragma warning disable CS0169 // disable warnings for unused event
#pragma warning disable CS0649 // disable warnings for unused fields
namespace EvviTo
{
    [global::WinRT.WindowsRuntimeHelperType(typeof(global::ABI.EvviTo.IPrintProgressInfo))]
    [Guid("9AAE77FE-1BB9-54F6-B67A-388F12C571C4")]
    [global::WinRT.WindowsRuntimeType("EvviTo")]
    interface IPrintProgressInfo
    {
        int CurrentDocument { get; set; }
        int CurrentPage { get; set; }
        int CurrentPageTotal { get; set; }
        /// <summary>
        /// JobId is unsigned, while every other counter in this interface is a signed int.
        /// </summary>
        uint JobId { get; set; }
        int PackageStatus { get; set; }
        int TotalPages { get; set; }
    }
}
#pragma warning restore CS0108
#pragma warning restore CS0169
#pragma warning restore CS0649
