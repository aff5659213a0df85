/*
 * Treats a WebException as a lost connection in only two cases: name resolution failed with no
 * inner exception, or the connection failed because the network was unreachable.
 */
using System.Net;
using System.Net.Sockets;

namespace MiraLor.Exceptions.Extensions
{
    public static class WebExceptionExtensions
    {
        public static bool IsNoInternetConnectionException(this WebException webEx)
        {
            var isNameResolunionFailure = 
                webEx.Status == WebExceptionStatus.NameResolutionFailure &&
                webEx.InnerException == null;

            var networkIsUnrecheableFailure = 
                webEx.Status == WebExceptionStatus.ConnectFailure &&
                ((webEx.InnerException as SocketException)?.SocketErrorCode ==
                  SocketError.NetworkUnreachable);

            return isNameResolunionFailure || networkIsUnrecheableFailure;
        }
    }
}
