using QuareFen.Localization.Resources;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Localization
{
    /// <summary>
    /// Maps service error codes to localized user-facing text for the account and cloud-file
    /// features.
    /// </summary>
    public static class ApiErrorCodeExtensions
    {
        /// <summary>
        /// Always returns a non-null string, so callers can show the result directly without
        /// checking.
        /// </summary>
        public static string GetErrorDescription(this ApiErrorCode errorCode)
        {
            // Codes not listed here, including any added to the enum later, fall to null through
            // the discard arm.
            var message = errorCode switch
            {
                ApiErrorCode.IdentityNotFound => SharedStrings.MSCEidentityNotFound,
                ApiErrorCode.IdentityAlreadyExists => SharedStrings.MSCEidentityAlreadyExists,
                ApiErrorCode.PasswordDoesNotMatch => SharedStrings.MSCEpasswordDoesNotMatch,
                ApiErrorCode.IdentityNotValidatedYet => SharedStrings.MSCEidentityNotValidatedYet,
                ApiErrorCode.InvalidToken => SharedStrings.MSCEinvalidToken,
                ApiErrorCode.TokenNotFound => SharedStrings.MSCEtokenNotFound,
                ApiErrorCode.AccountNotFound => SharedStrings.MSCEaccountNotFound,
                ApiErrorCode.InvalidAccountSecret => SharedStrings.MSCEinvalidAccountSecret,
                ApiErrorCode.AccountIsLockedOut => SharedStrings.MSCElockedOutAfterFailedSignIns,
                ApiErrorCode.FileEntryNotFound => SharedStrings.MSCEfaeEntryNotFound,
                ApiErrorCode.NoReadAccess => SharedStrings.MSCEfaeNoReadAccess,
                ApiErrorCode.NotFile => SharedStrings.MSCEfaeNotFile,
                ApiErrorCode.RevisionNotFound => SharedStrings.MSCEfaeRevisionNotFound,
                ApiErrorCode.GcsError => SharedStrings.MSCEfaeGcsError,
                ApiErrorCode.DirectoryNotEmpty => SharedStrings.MSCEfaeDirNotEmpty,
                ApiErrorCode.OutOfStorage => SharedStrings.MSCEfaeOutOfStorage,
                ApiErrorCode.CannotModifyShareRoot => SharedStrings.MSCEfaeCannotModifyShareRoot,
                ApiErrorCode.MissingCodeOrWrongFormat => SharedStrings.MSCEphoneMissingCodeOrWrongFormat,
                ApiErrorCode.InvalidResetPasswordToken => SharedStrings.MSCEinvalidResetPasswordToken,
                ApiErrorCode.TooManyResetPasswordAttempts => SharedStrings.MSCEtooManyResetPasswordAttempts,
                ApiErrorCode.TooManyResendValidationRequests => SharedStrings.MSCEtooManyResendValidationRequests,
                ApiErrorCode.TooManyResetPasswordRequests => SharedStrings.MSCEtooManyResetPasswordRequests,
                ApiErrorCode.NoWriteAccess => SharedStrings.MSCEfaeNoWriteAccess,
                ApiErrorCode.NoOwnerAccess => SharedStrings.MSCEfaeNoOwnerAccess,
                ApiErrorCode.InvalidEmail => SharedStrings.MSCEinvalidEmail,
                _ => null
            };

            // Null from the switch becomes the generic server-error text, so an unmapped code
            // still yields a readable message rather than an empty one.
            return message ?? SharedStrings.MSCEUnknownServerError;
        }
    }
}
