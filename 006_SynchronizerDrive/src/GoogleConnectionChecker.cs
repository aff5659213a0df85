/*
 * Checks connectivity by sending a GET to a fixed URL with a ten-second timeout. Any response
 * counts as connected; any exception, including a timeout, an error status or a name lookup
 * failure, counts as not connected. The call blocks until one of these happens.
 */
using System.Net;

namespace Synchronizer.Drive
{
    public class GoogleConnectionChecker : IConnectionChecker
    {
        private const string GoogleAccessibleUrl = "http://google.com/generate_204";
        private const int TimeoutMs = 10 * 1000;
        
        public bool IsConnected()
        {
            try
            {
                var request = WebRequest.Create(GoogleAccessibleUrl);
                request.Method = "GET";
                request.Timeout = TimeoutMs;

                using (var _ = request.GetResponse())
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
