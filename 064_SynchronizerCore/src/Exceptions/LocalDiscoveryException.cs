/*
 * Local-discovery failure typed as an IOException. Since it has no inner exception,
 * IsSynchronizationSafeException returns true for it.
 */
namespace Synchronizer.Core.Exceptions
{
    public class LocalDiscoveryException : System.IO.IOException
    {
        public LocalDiscoveryException(string message)
            : base(message)
        {
        }
    }
}
