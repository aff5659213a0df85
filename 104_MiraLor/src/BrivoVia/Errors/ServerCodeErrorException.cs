using System;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.BrivoVia.Errors
{
    /// <summary>
    /// The account service answered a call with an error code. Code is the service's code; a code that this
    /// client does not know is kept in CodeName and reads as serverError.
    /// </summary>
    public class ServerCodeErrorException : BrivoViaException
    {
        public ServerCodeErrorException(string code, string command)
            : base($"The account service refused {command}: {code}")
        {
            CodeName = code;
            Command = command;
            Code = Enum.TryParse(code, out ApiErrorCode known) ? known : ApiErrorCode.serverError;
        }

        public ApiErrorCode Code { get; }

        public string CodeName { get; }

        public string Command { get; }

        /// <summary>
        /// What the service added to the error, such as the account that already used a key; null
        /// when it added nothing.
        /// </summary>
        public ServerCodeErrorPayload Payload { get; init; }

        /// <summary>
        /// How long the service asked the client to wait before calling again (its Retry-After), in milliseconds;
        /// null when it did not say.
        /// </summary>
        public int? RetryAfterMs { get; init; }
    }
}
