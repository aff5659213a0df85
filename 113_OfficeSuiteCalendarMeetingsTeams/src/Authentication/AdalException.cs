using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    /// <summary>
    /// Exception in Version 2 of ADAL2
    /// </summary>
    public class AdalException : Exception
    {
        /// <summary>
        /// The reason for the ADAL exception
        /// </summary>
        public enum ErrorReason
        {
            /// <summary>
            /// The authentication context is empty
            /// </summary>
            EmptyAuthenticationContext,

            /// <summary>
            /// The .Net interop method to determine the buffer size and validity for the byte* was not found
            /// </summary>
            BufferSizeCalculationFailure,

            /// <summary>
            /// The ID token was not found in the AuthenticationResult
            /// </summary>
            FailedToGetIdToken
        }

        /// <summary>
        /// Gets or sets the reason.
        /// </summary>
        /// <value>
        /// The reason.
        /// </value>
        public ErrorReason Reason { get; set; }

        /// <summary>
        /// Gets or sets the status of the underlying native API call.
        /// </summary>
        /// <value>
        /// The status of the underlying native API call.
        /// </value>
        public uint? AdalStatus { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdalException"/> class.
        /// </summary>
        /// <param name="reason">The reason.</param>
        /// <param name="message">The message.</param>
        public AdalException(ErrorReason reason, string message) : base(message)
        {
            // AdalStatus stays null here, even for native failures.
            this.Reason = reason;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdalException"/> class.
        /// </summary>
        /// <param name="reason">The reason.</param>
        /// <param name="adalStatus">The status of the underlying native API call.</param>
        /// <param name="message">The message.</param>
        public AdalException(ErrorReason reason, uint? adalStatus, string message) : base(message)
        {
            this.Reason = reason;
            this.AdalStatus = adalStatus;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdalException"/> class.
        /// </summary>
        /// <param name="reason">The reason.</param>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public AdalException(ErrorReason reason, string message, Exception innerException) : base(message, innerException)
        {
            // AdalStatus stays null here too; the inner exception holds the cause.
            this.Reason = reason;
        }
    }
}
