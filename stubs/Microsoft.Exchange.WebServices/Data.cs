// Stand-in for the Exchange Web Services client (no registry serves it): the types that the suite's
// Exchange mapping and error rules name. Exchange itself is an outside server and is not rebuilt.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>The sensitivity of an item, as the server reports it.</summary>
    public enum Sensitivity
    {
        Normal,
        Personal,
        Private,
        Confidential,
    }

    /// <summary>A server error code; the suite compares codes as integers.</summary>
    public enum ServiceError
    {
        NoError = 0,
        ErrorFolderExists,
        ErrorFolderNotFound,
        ErrorObjectTypeChanged,
        ErrorInvalidSyncStateData,
        ErrorNonExistentMailbox,
        ErrorDelegateUserNotSpecified,
        ErrorCalendarIsOrganizerForDecline,
    }

    /// <summary>A request that failed on its way (the transport's exception is the inner one).</summary>
    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>A request that the server answered with an error code.</summary>
    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(ServiceError errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ServiceError ErrorCode { get; }

        public ServiceResponse Response { get; } = new();
    }

    /// <summary>What the server answered to one request: its error details and the properties that they concern.</summary>
    public partial class ServiceResponse
    {
        public IDictionary<string, string> ErrorDetails { get; } = new Dictionary<string, string>();
        public List<PropertyDefinitionBase> ErrorProperties { get; } = new();
    }
}
