/*
 * Exceptions for collaboration sync; the server error keeps the server's response code alongside
 * its message text.
 */
using System;

namespace MiraLor.ViewModels.Collaboration
{
    internal class ServerCommunicationException : Exception
    {
    }

    public class ServerErrorException : Exception
    {
        public readonly CollaborationSyncResult.ErrorResponseCode Code;

        public ServerErrorException(CollaborationSyncResult.ErrorResponseCode errCode, string errMsg)
            : base(errMsg)
        {
            Code = errCode;
        }
    }
}
