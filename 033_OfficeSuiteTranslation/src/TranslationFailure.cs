using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using OfficeSuite.BrivoVia.Exceptions;

namespace OfficeSuite.Translation
{
    /// <summary>
    /// Tells a failure that may pass on a retry (the connection, a timeout, the service busy or
    /// unavailable) from one that will not.
    /// </summary>
    public static class TranslationFailure
    {
        /// <summary>
        /// Looks through the exception and its inner exceptions: a network or transfer failure, a
        /// timeout, the service's 408, 429 or 5xx answer, or its rate limit (RateExceeded) is
        /// transient.
        /// </summary>
        public static bool IsTransient(Exception exception)
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                switch (e)
                {
                    case TranslationErrorException translationError when translationError.ServerError == OfficeSuite.BrivoVia.Data.Translation.TranslationError.RateExceeded:
                    case HttpRequestException:
                    case WebException:
                    case SocketException:
                    case TimeoutException:
                    case HttpTransferException:
                    case ServerUnavailableException:
                        return true;
                    case BrivoViaHttpException httpError:
                        int status = (int)httpError.StatusCode;
                        return status >= 500 || status == 408 || status == 429;
                }
            }

            return false;
        }
    }
}
