/*
 * Common base for the restart-manager exceptions in this namespace, so callers can catch all of
 * them with one handler.
 */
namespace MiraLor.ApplicationRestart.Exceptions
{
    [Serializable]
    public class ApplicationRestartException : Exception
    {
        public ApplicationRestartException() { }
        public ApplicationRestartException(string message) : base(message) { }
        public ApplicationRestartException(string message, Exception inner) : base(message, inner) { }
    }
}
