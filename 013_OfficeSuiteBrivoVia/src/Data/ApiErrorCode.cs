/*
 * Error codes the API can report, covering identity, validation, tokens, payments, subscriptions,
 * file access (the fae-prefixed members) and collaboration. Unlike the sibling enums, it carries
 * no JsonConverter attribute, so its JSON form depends on the serializer options in use.
 */
namespace OfficeSuite.BrivoVia.Data
{
    public enum ApiErrorCode
    {
        /// <summary>
        /// No member has an explicit value, so each number comes from the member's position:
        /// serverError is 0, identityNotFound is 1, and so on. Inserting or reordering members
        /// shifts every later number, which matters wherever these codes are stored or compared as
        /// integers.
        /// </summary>
        serverError,
        identityNotFound,
        wipError,
        identityAlreadyExists,
        passwordDoesNotMatch,
        identityNotValidatedYet,
        wrongValidationCode,
        identityAlreadyValidated,
        invalidValidationCode,
        clientError,
        errorParamParsing,
        notAPublicFile,
        applicationNotFound,
        processShareFailed,
        pendingAlreadyExists,
        invalidToken,
        identityServiceNotFound,
        couldNotConvertIdTokenToWipId,
        couldNotRefreshToken,
        couldNotXchangeAccessTokenCode,
        couldNotLoadProfile,
        couldNotLoadEmail,
        tokenNotFound,
        refreshTokenFailed,
        appAccountNotFound,
        refreshTokenNotFound,
        accountNotFound,
        verificationCodeDoesNotMatch,
        validationCodeExpired,
        messageSendingError,
        tokenNotCustom,
        paymentAlreadyExists,
        paymentNotFound,
        invalidXChangeCode,
        invalidAccountSecret,
        lockedOutAfterFailedSignIns,
        faeEntryNotFound,
        faeNoReadAccess,
        faeNotFile,
        faeRevisionNotFound,
        faeGcsError,
        faeDirNotEmpty,
        faeOutOfStorage,
        faeCannotModifyShareRoot,
        faeUnexpectedWriteOp,
        subscriptionKeyNotFound,
        phoneMissingCodeOrWrongFormat,
        pendingVerification,
        invalidResetPasswordToken,
        tooManyResetPasswordAttempts,
        tooManyResendValidationRequests,
        tooManyResetPasswordRequests,
        faeNoWriteAccess,
        faeNoOwnerAccess,
        invalidEmail,
        faeEntryAlreadyExists,
        noMatchingFeatures,
        subscriptionKeyAlreadyConsumed,
        faeNotDir,
        faeFileTooLarge,
        collaborationIncompatibleAppVersion,
        accountAlreadyExists,
        TwoFactorAuthenticationTheCodeVerificationFailed,
        /// <summary>
        /// These members use upper snake case, and the one before uses Pascal case, so any match
        /// made by member name must keep each spelling exactly.
        /// </summary>
        ADD_PASSWORD_EXPIRED,
        LOGOUT_SESSION,
        EMAIL_ALREADY_EXISTS,
        CONTACT_ALREADY_EXISTS,
        /// <summary>
        /// The file asked to open is the one that the app has open already.
        /// </summary>
        ME_ERROR_SAME_FILE_IN_APP

    }
}
