/*
 * Thrown by ValidateResult when Register fails with any HRESULT other than E_FAIL.
 */
namespace MiraLor.ApplicationRestart.Exceptions
{
    [Serializable]
    public class ApplicationRestartInvalidArgumentsException : ApplicationRestartException
    {
        private const string DefaultMessage = "One or more parameters are not valid.";
        /// <summary>
        /// The factory uses this parameterless form, so the fixed message is what callers see.
        /// </summary>
        public ApplicationRestartInvalidArgumentsException() : base(DefaultMessage) { }
        public ApplicationRestartInvalidArgumentsException(string message) : base(message) { }
        public ApplicationRestartInvalidArgumentsException(string message, Exception inner) : base(message, inner) { }
    }
}
