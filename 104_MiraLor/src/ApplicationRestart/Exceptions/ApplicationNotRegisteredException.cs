/*
 * Exception for an application that has no restart registration; the parameterless constructor
 * supplies a fixed default message.
 */
namespace MiraLor.ApplicationRestart.Exceptions
{
    [Serializable]
    public class ApplicationNotRegisteredException : ApplicationRestartException
    {
        private const string ApplicationNotRegisteredDefaultMessage = "The application did not register for restart.";
        public ApplicationNotRegisteredException() : base(ApplicationNotRegisteredDefaultMessage) { }
        /// <summary>
        /// Any explicit message replaces the default text entirely.
        /// </summary>
        public ApplicationNotRegisteredException(string message) : base(message) { }
        public ApplicationNotRegisteredException(string message, Exception inner) : base(message, inner) { }
    }
}
