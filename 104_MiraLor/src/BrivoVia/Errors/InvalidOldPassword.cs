/*
 * Parameterless error type carrying no message or data of its own.
 */
namespace MiraLor.BrivoVia.Errors
{
    class InvalidOldPassword : BrivoViaException
    {
        public InvalidOldPassword()
        {
        }
    }
}
