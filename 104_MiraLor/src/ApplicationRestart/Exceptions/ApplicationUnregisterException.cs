/*
 * Thrown by ValidateResult whenever the native unregister call returns a failed HRESULT, whatever
 * the code.
 */
namespace MiraLor.ApplicationRestart.Exceptions
{
    [Serializable]
    public class ApplicationUnregisterException : ApplicationRestartException
    {
        private const string DefaultMessage = "Failed to unregister current application.";
        /// <summary>
        /// The factory calls this form and ignores the HRESULT.
        /// </summary>
        public ApplicationUnregisterException() : base(DefaultMessage) { }
        public ApplicationUnregisterException(string message) : base(message) { }
        public ApplicationUnregisterException(string message, Exception inner) : base(message, inner) { }
    }
}
