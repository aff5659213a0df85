/*
 * Exception that carries a FailureReason code with its message, so callers can tell which step of
 * account processing failed without parsing text; Reason is set only by the constructors.
 */
using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Exceptions
{
    public class OperationFailureException :Exception
    {
        public FailureReason Reason { get; private set; } 

        public OperationFailureException(FailureReason reason, string message) : base(message)
        {
            Reason = reason;
        }

        public OperationFailureException(FailureReason reason, string message, Exception innerException) : base(message, innerException)
        {
            Reason = reason;
        }

        /// <summary>
        /// Unknown is the first member, so it has value 0 and is what default(FailureReason)
        /// yields; the other members are grouped by stage: personal account, work account and
        /// openId response.
        /// </summary>
        public enum FailureReason
        {
            Unknown,

            // Exception during processing of personal account
            EmptyWebAccountId,
            NullAccountProvider,
            NullAccount,
            NoUserOidProperty,
            EmptyUserOid,

            // Exception during processing of work account
            NullPropertyAccessor,
            NullUserId,
            UserIdNotString,

            // Exception during processing for openId response for work account
            OpenIdRequestFailed,
            OpenIdNullResponse,
            OpenIdNoIssuerKey,
            OpenIdTooFewSegments,
            OpenIdNullIssuerSTSUrl,
            OpenIdNullTenantId,
            OpenIdInvalidDomainUrl,
        }
    }
}
