/*
 * Event data carrying the API error code from a server error, for subscribers to inspect.
 */
namespace Synchronizer.Core.EventArguments;
using OfficeSuite.BrivoVia.Exceptions;
using System;
public class ServerErrorEventArgs : EventArgs
{
    public ServerErrorEventArgs(ServerCodeErrorException.ApiErrorCode errorCode)
    {
        this.ErrorCode = errorCode;
    }

    public ServerCodeErrorException.ApiErrorCode ErrorCode { get; }
}
