/*
 * Thrown by ValidateResult for any failed HRESULT from GetRestartParameters, whether the size
 * query or the buffer read failed.
 */
namespace MiraLor.ApplicationRestart.Exceptions
{
    [Serializable]
    public class ApplicationRestartParametersLoadException : ApplicationRestartException
    {
        private const string DefaultMessage = "Failed to retrieve parameters information.";
        /// <summary>
        /// The factory uses this form and does not pass on the HRESULT.
        /// </summary>
        public ApplicationRestartParametersLoadException() : base(DefaultMessage) { }
        public ApplicationRestartParametersLoadException(string message) : base(message) { }
        public ApplicationRestartParametersLoadException(string message, Exception inner) : base(message, inner) { }
    }
}
