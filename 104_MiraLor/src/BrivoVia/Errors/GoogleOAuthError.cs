/*
 * Error type whose only constructor takes the error text as its message.
 */
namespace MiraLor.BrivoVia.Errors
{
    internal class GoogleOAuthError : BrivoViaException
    {
        public GoogleOAuthError(string error)
        : base(error)
        {
        }
    }
}
