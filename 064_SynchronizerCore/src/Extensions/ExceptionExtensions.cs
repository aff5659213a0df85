/*
 * Classifies exceptions for the sync code. IsSynchronizationSafeException returns true for I/O
 * errors not caused by a WebException or SocketException, for shell-operation, spoiled-node,
 * sync-command and retry-limit exceptions, and for server errors whose code is in SafeErrorCodes.
 * IsServerSafeException applies only the server-code test. Both share IsSafeCode, and every other
 * exception yields false.
 */
using NativeWrappers.FileOperation.Exceptions;
using OfficeSuite.BrivoVia.Exceptions;
using Synchronizer.Core.Exceptions;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Synchronizer.Core.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Server error codes counted as safe. IsSafeCode does a linear Contains over these eight
        /// entries.
        /// </summary>
        private static readonly ServerCodeErrorException.ApiErrorCode[] SafeErrorCodes =
        {
            ServerCodeErrorException.ApiErrorCode.UserHasNoWriteAccess,
            ServerCodeErrorException.ApiErrorCode.InvalidSectorAddress,
            ServerCodeErrorException.ApiErrorCode.UserHasNoFilefolderAccess,
            ServerCodeErrorException.ApiErrorCode.FileFolderMoveDenySubfolderIntoParent,
            ServerCodeErrorException.ApiErrorCode.LockedByExpired,
            ServerCodeErrorException.ApiErrorCode.LockedByOnlinelibrary,
            ServerCodeErrorException.ApiErrorCode.ExpiredToken,
            ServerCodeErrorException.ApiErrorCode.ApikeyHasExpired
        };

        public static bool IsSynchronizationSafeException(this Exception exception)
        {
            var ioException = exception as System.IO.IOException;
            // An IOException wrapping a WebException or SocketException falls through to the
            // remaining type checks. Subclasses such as LocalDiscoveryException, which have no
            // inner exception, return true here.
            if (ioException != null && ioException.InnerException is not (WebException or SocketException))
            {
                return true;
            }

            if (exception is ShellOperationException)
            {
                return true;
            }

            if (exception is NodeSpoiledException)
            {
                return true;
            }

            if (exception is SyncCommandException)
            {
                return true;
            }

            if (exception is RetryLimitExceededException)
            {
                return true;
            }

            if (exception is ServerCodeErrorException se)
            {
                return IsSafeCode(se);
            }

            return false;
        }

        /// <summary>
        /// Unlike IsSynchronizationSafeException, this returns false for every non-server
        /// exception, including local I/O errors.
        /// </summary>
        public static bool IsServerSafeException(this Exception exception)
        {
            if (exception is ServerCodeErrorException se)
            {
                return IsSafeCode(se);
            }

            return false;
        }

        private static bool IsSafeCode(ServerCodeErrorException serverCodeErrorException)
        {
            return SafeErrorCodes.Contains(serverCodeErrorException.Code);
        }
    }
}
