/*
 * Turns an API error code into a localized message for the user. Each known code has its own
 * shared string, and any other code gets a generic unknown-server-error text, so callers always
 * receive a message.
 */
using QuareFen.Localization.Resources;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Localization
{
    /// <summary>
    /// Extension methods on ApiErrorCode, so a caller can write errorCode.GetErrorDescription()
    /// wherever an API failure is shown.
    /// </summary>
    public static class ApiErrorCodeExtensions
    {
        /// <summary>
        /// Works in two steps: the switch picks a specific message or null, and the return line
        /// replaces null with the generic text.
        /// </summary>
        public static string GetErrorDescription(this ApiErrorCode errorCode)
        {
            // Each listed code maps one-to-one to its string, e.g. ApiErrorCode.invalidEmail gives
            // SharedStrings.MSCEinvalidEmail. The discard arm returns null for any value not
            // listed, including an integer cast to the enum.
            var message = errorCode switch
            {
                ApiErrorCode.identityNotFound => SharedStrings.MSCEidentityNotFound,
                ApiErrorCode.identityAlreadyExists => SharedStrings.MSCEidentityAlreadyExists,
                ApiErrorCode.passwordDoesNotMatch => SharedStrings.MSCEpasswordDoesNotMatch,
                ApiErrorCode.identityNotValidatedYet => SharedStrings.MSCEidentityNotValidatedYet,
                ApiErrorCode.invalidToken => SharedStrings.MSCEinvalidToken,
                ApiErrorCode.tokenNotFound => SharedStrings.MSCEtokenNotFound,
                ApiErrorCode.accountNotFound => SharedStrings.MSCEaccountNotFound,
                ApiErrorCode.invalidAccountSecret => SharedStrings.MSCEinvalidAccountSecret,
                ApiErrorCode.lockedOutAfterFailedSignIns => SharedStrings.MSCElockedOutAfterFailedSignIns,
                ApiErrorCode.faeEntryNotFound => SharedStrings.MSCEfaeEntryNotFound,
                ApiErrorCode.faeNoReadAccess => SharedStrings.MSCEfaeNoReadAccess,
                ApiErrorCode.faeNotFile => SharedStrings.MSCEfaeNotFile,
                ApiErrorCode.faeRevisionNotFound => SharedStrings.MSCEfaeRevisionNotFound,
                ApiErrorCode.faeGcsError => SharedStrings.MSCEfaeGcsError,
                ApiErrorCode.faeDirNotEmpty => SharedStrings.MSCEfaeDirNotEmpty,
                ApiErrorCode.faeOutOfStorage => SharedStrings.MSCEfaeOutOfStorage,
                ApiErrorCode.faeCannotModifyShareRoot => SharedStrings.MSCEfaeCannotModifyShareRoot,
                ApiErrorCode.phoneMissingCodeOrWrongFormat => SharedStrings.MSCEphoneMissingCodeOrWrongFormat,
                ApiErrorCode.invalidResetPasswordToken => SharedStrings.MSCEinvalidResetPasswordToken,
                ApiErrorCode.tooManyResetPasswordAttempts => SharedStrings.MSCEtooManyResetPasswordAttempts,
                ApiErrorCode.tooManyResendValidationRequests => SharedStrings.MSCEtooManyResendValidationRequests,
                ApiErrorCode.tooManyResetPasswordRequests => SharedStrings.MSCEtooManyResetPasswordRequests,
                ApiErrorCode.faeNoWriteAccess => SharedStrings.MSCEfaeNoWriteAccess,
                ApiErrorCode.faeNoOwnerAccess => SharedStrings.MSCEfaeNoOwnerAccess,
                ApiErrorCode.invalidEmail => SharedStrings.MSCEinvalidEmail,
                _ => null
            };

            // The fallback also applies if a listed code's resource property itself returns null,
            // so the result is never null unless MSCEUnknownServerError is null too.
            return message ?? SharedStrings.MSCEUnknownServerError;
        }
    }
}
