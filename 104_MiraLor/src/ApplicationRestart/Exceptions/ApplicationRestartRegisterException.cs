/*
 * Thrown by ValidateResult only when Register fails with E_FAIL; other Register failures become
 * the invalid-arguments exception.
 */
namespace MiraLor.ApplicationRestart.Exceptions
{
    [Serializable]
    public class ApplicationRestartRegisterException : ApplicationRestartException
    {
        private const string DefaultMessage = "Failed to register application for restart.";
        /// <summary>
        /// The factory uses this form, so the default message applies.
        /// </summary>
        public ApplicationRestartRegisterException() : base(DefaultMessage) { }
        public ApplicationRestartRegisterException(string message) : base(message) { }
        public ApplicationRestartRegisterException(string message, Exception inner) : base(message, inner) { }
    }
}
