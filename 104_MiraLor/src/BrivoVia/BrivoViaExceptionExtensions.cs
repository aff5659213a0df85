using QuareFen.BrivoVia.Exceptions;
using MiraLor.Localization;
using OfficeSuite.BrivoVia.Exceptions;
using SharedStrings = QuareFen.Localization.Resources.SharedStrings;

namespace MiraLor.BrivoVia;

internal static class BrivoViaExceptionExtensions {

    /// <summary>
    /// Maps each account-service exception to a message the user can read. An invalid old password
    /// gets its own text, other server codes use their own description, and unknown types fall back
    /// to the raw exception message.
    /// </summary>
    public static string GetLocalizedErrorMessage(this BrivoViaException error) {
        return error switch {
            NotLoggedError => SharedStrings.BrivoViaNotLoggedError,
            ServerCodeErrorException ex => ex.Code == OfficeSuite.BrivoVia.Data.ApiErrorCode.InvalidOldPassword
                                               ? SharedStrings.InvalidOldPasswordError
                                               : ex.Code.GetErrorDescription(),
            ServerUnavailableException => SharedStrings.NoConnectionError,
            BadResponseException => SharedStrings.BrivoViaServerError,
            BrivoViaCanceled => SharedStrings.BrivoViaServerError,
            _ => error.Message
        };
    }

}
