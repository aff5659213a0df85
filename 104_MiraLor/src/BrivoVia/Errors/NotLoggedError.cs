/*
 * Thrown by CheckLogedInAndThrow when the account or token is null or empty.
 */
namespace MiraLor.BrivoVia.Errors
{
    public class NotLoggedError : BrivoViaException
    {
        public NotLoggedError()
        {
        }
    }
}
