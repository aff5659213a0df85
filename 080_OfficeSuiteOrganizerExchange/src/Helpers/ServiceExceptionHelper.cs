using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Mail.Core.Exceptions;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;

namespace OfficeSuite.Organizer.Exchange.Helpers
{
    /// <summary>
    /// Sorts EWS request and response failures by looking at the wrapped WebException, its HTTP
    /// status or its inner exception; every check here is read-only and returns false when the
    /// inner exception has another type.
    /// </summary>
    internal static class ServiceExceptionHelper
    {
        /// <summary>
        /// True only when the server answered with HTTP 401; a WebException without an
        /// HttpWebResponse, such as a timeout, is not counted as a sign-in failure.
        /// </summary>
        public static bool IsAuhtenticationFailed(ServiceRequestException ex)
        {
            return ex.InnerException is WebException exc && exc.Response is HttpWebResponse resp && resp.StatusCode == HttpStatusCode.Unauthorized;
        }

        public static bool IsServerNotFoundException(ServiceRequestException ex)
        {
            // HTTP 404 from the endpoint is read as the server or service path not being found.
            return ex.InnerException is WebException exc && exc.Response is HttpWebResponse resp && resp.StatusCode == HttpStatusCode.NotFound;
        }
        public static bool IsCertificateValidationFailed(ServiceRequestException ex)
        {
            // Needs both the TrustFailure status and an AuthenticationException inside it; a
            // TrustFailure without that inner exception returns false.
            return ex.InnerException is WebException exc && exc.InnerException is AuthenticationException && exc.Status == WebExceptionStatus.TrustFailure;
        }

        public static bool IsRequestCancelled(ServiceRequestException ex)
        {
            return ex.InnerException is WebException exc && exc.Status == WebExceptionStatus.RequestCanceled;
        }

        public static bool IsSubscriptionError(ServiceResponseException ex)
        {
            // Error codes are compared as raw integers, so 371 is matched even when the enum has
            // no named member for it; 104 is also in the crash-report ignore list below.
            return (int)ex.ErrorCode == 104 || (int)ex.ErrorCode == 371; //ErrorInvalidSubscription = 371
                                                                         //throw see: https://learn.microsoft.com/en-us/previous-versions/office/developer/exchange-server-interoperability-guidance/jj899858%28v%3dexchg.150%29
                                                                         //Have additional mapping for ErrorInvalidSubscription (although there is no such ServiceError for this conditiion)
        }

        /// <summary>
        /// Any WebException other than a cancellation counts as a connection failure, including
        /// HTTP errors such as 401, so callers that need a specific kind must run the narrower
        /// checks first.
        /// </summary>
        public static bool IsConnectionFailed(ServiceRequestException ex)
        {
            /*
             Microsoft.Exchange.WebServices.Data.ServiceRequestException: The request failed. The request was canceled.
                 ---> System.Net.WebException: The request was canceled.
                 at System.Net.HttpWebRequest.GetResponse()
                 at Microsoft.Exchange.WebServices.Data.SimpleServiceRequestBase.InternalExecute()
                 at Microsoft.Exchange.WebServices.Data.SimpleServiceRequestBase.Execute()
                 --- End of inner exception stack trace ---
             */
            return (ex.InnerException is WebException && !IsRequestCancelled(ex)) || ex.InnerException is IOException;
        }

        /// <summary>
        /// Determines whether the Exchange exception is one of the spooler handled exceptions
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <returns></returns>
        public static bool IsSpoolerHandledException(this Exception ex)
        {
            // Only request exceptions are tested for sign-in, network and not-found; response
            // exceptions with server error codes are never treated as handled here.
            if (ex is ServiceRequestException serviceRequestException)
            {
                // check if AuthFailed
                if (IsAuhtenticationFailed(serviceRequestException))
                {
                    return true;
                }

                // check network connection
                if (IsConnectionFailed(serviceRequestException))
                {
                    return true;
                }

                if (IsServerNotFoundException(serviceRequestException))
                {
                    return true;
                }
            }

            // These type checks run on the top-level exception itself, so a
            // CertificateValidationException wrapped inside a ServiceRequestException is not
            // matched by this branch.
            if (ex is CertificateValidationException)
            {
                return true;
            }
            else if (ex is OperationCanceledException) // Fix for spooler keeps calling TestEmailFetching via webservice after directly cancelling fetching.
            {
                return true;
            }

            return false;
        }

        // Fix libraries issues.
        // Issue: too many exceptions uploaded to Sentry, which make ourselves hard to determine whether these are newly added or not.
        public static bool IsIgnoredSentryException(Exception ex)
        {
            // The flag starts false and only ever flips to true, so the checks below act as an OR,
            // and a later branch cannot clear an earlier match.
            bool isIgnoredSentryException = false;

            if (ex is ServiceRequestException serviceRequestException)
            {
                if (serviceRequestException.InnerException is WebException webException1)
                {
                    // Matches a socket error wrapped directly by the WebException.
                    if (webException1.InnerException is SocketException socketException1 && IsIgnoredSentrySocketException(socketException1))
                    {
                        isIgnoredSentryException = true;
                    }
                }

                if (serviceRequestException.InnerException is WebException webException2)
                {
                    // Matches the same socket errors when a stream IOException sits between the
                    // WebException and the socket error.
                    if (webException2.InnerException is IOException ioException && ioException.InnerException is SocketException socketException2 && IsIgnoredSentrySocketException(socketException2))
                    {
                        isIgnoredSentryException = true;
                    }
                }
            }
            else if (ex is ServiceResponseException serviceResponseException)
            {
                if (IsIgnoredSentryServiceResponseException(serviceResponseException))
                {
                    isIgnoredSentryException = true;
                }
            }
            else if (ex is IOException ioException && ioException.InnerException is SocketException socketException && IsIgnoredSentrySocketException(socketException))
            {
                isIgnoredSentryException = true;
            }
            else if (ex is WebException webException)
            {
                // Timeouts, cancellations and dropped connections seen on a bare WebException are
                // transient network noise and are kept out of crash reports.
                if (webException.Status == WebExceptionStatus.Timeout || webException.Status == WebExceptionStatus.RequestCanceled ||
                    webException.Status == WebExceptionStatus.ReceiveFailure || webException.Status == WebExceptionStatus.KeepAliveFailure)
                {
                    isIgnoredSentryException = true;
                }
                else if (webException.InnerException is IOException innerIoException && innerIoException.InnerException is SocketException innerSocketException && IsIgnoredSentrySocketException(innerSocketException))
                {
                    isIgnoredSentryException = true;
                }
            }

            return isIgnoredSentryException;
        }

        /// <summary>
        /// Only resets, aborts, interruptions, unreachable networks and timeouts are dropped; any
        /// other socket error is still reported.
        /// </summary>
        private static bool IsIgnoredSentrySocketException(SocketException socketException)
        {
            return socketException.SocketErrorCode == SocketError.ConnectionReset ||
                   socketException.SocketErrorCode == SocketError.ConnectionAborted ||
                   socketException.SocketErrorCode == SocketError.Interrupted ||
                   socketException.SocketErrorCode == SocketError.NetworkUnreachable ||
                   socketException.SocketErrorCode == SocketError.TimedOut;
        }

        private static bool IsIgnoredSentryServiceResponseException(ServiceResponseException serviceResponseException)
        {
            /*
             * Errors to Ignore https://learn.microsoft.com/en-us/exchange/client-developer/exchange-web-services/error-codes-and-service-error-messages-for-exchange-2013-web-service-operations:
             * 
            0x1c7 ErrorMailboxStoreUnavailable
              "This operation cannot be completed at this time because the target mailbox store is unavailable.
              Present request to a Client Access server that is critical for this mailbox database and that currently hosts a copy of the mailbox database to receive the best status message."

            0x17c ErrorOutOfDateHierarchy
              The client that is performing a find item operation has an older version of the folder view than the server.
              The client should perform a sync folder hierarchy operation and retry the original find item operation after the sync operation has completed.
              If this error persists, idempotent retries of the find item operation should limit to once and fail the request to prevent a continual retry loop by the client.

            0x153 ErrorStaleObject
              "One or more items were changed since the last time they were requested from the server.
              Check the ChangeKey property to determine if the item has changed.
              Retrieve the latest copy of the item, update the properties, and try again."

            0x107 ErrorFolderExists
              The characters that make up a folder name already exist in the mailbox.

            0x0ed RulesOverQuota
              The quota for items in the Inbox folder has been exceeded.
              The individual items in the inbox are too large to be downloaded to the mobile device and need to be removed manually at the desktop client.

            0x172 ErrorInvalidWatermark
              "The watermark submitted in a subscription request was not valid.
              Make sure the watermark is a valid Exchange service watermark that fits the view filter criteria."

            The Java version has extra errors to ignore:
              ERROR_DELETE_DISTINGUISHED_FOLDER = 122  -> Client error
              ERROR_FOLDER_SAVE_EXCEPTION = 71 - The error that is produced on the server when the default inbox is present and the client attempts to create a folder with the name Inbox.  -> Client error
              ERROR_ITEM_CORRUPT = 176 -> Data Error.  Can only be fixed by admin.
              ERROR_CANT_FLAG_ITEMS = 220 -> Seems This error happen to non-messages items in office 365. It's not worth it to waste time any more.
              ERROR_INVALID_SUBSCRIPTION = 371 and ERROR_SUBSCRIPTION_NOT_FOUND = 0104 -> Bug. Need to redo subscription.
              ERROR_CALENDAR_IS_GROUPMAILBOX_DISABLED = 263 -> Client Error. This type of calendar is not supported.
              ERROR_RESTRICTION_TOO_COMPLEX = 328 -> This is not supported we can't fix it
              ERROR_ADMINISTRATION_ERROR = 235 -> Bug
             */

            return (int)serviceResponseException.ErrorCode == 455 //ErrorMailboxStoreUnavailable
                   || (int)serviceResponseException.ErrorCode == 380 //ErrorOutOfDateHierarchy
                   || (int)serviceResponseException.ErrorCode == 339 //ErrorStaleObject
                   || (int)serviceResponseException.ErrorCode == 263 //ERROR_CALENDAR_IS_GROUPMAILBOX_DISABLED
                   || (int)serviceResponseException.ErrorCode == 104 //ErrorSubscriptionNotFound
                   || (int)serviceResponseException.ErrorCode == 235 //ERROR_ADMINISTRATION_ERROR
                   || (int)serviceResponseException.ErrorCode == 278 //ERROR_RESTRICTION_TOO_COMPLEX
                   || (int)serviceResponseException.ErrorCode == 328 //ErrorInvalidWatermark
                ;
        }
    }
}
