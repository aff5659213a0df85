/*
 * Maps a BrivoViaException to a user-facing localized message. Known error types get shared
 * resource strings, and server code errors get their code's description. Any other exception falls
 * back to its own Message text.
 */
using MiraLor.BrivoVia.Errors;
using MiraLor.Localization;
using SharedStrings = QuareFen.Localization.Resources.SharedStrings;

namespace MiraLor.BrivoVia;

internal static class BrivoViaExceptionExtensions {

    public static string GetLocalizedErrorMessage(this BrivoViaException error) {
        return error switch {
            NotLoggedError => SharedStrings.BrivoViaNotLoggedError,
            InvalidOldPassword => SharedStrings.InvalidOldPasswordError,
            ServerCodeErrorException ex => ex.Code.GetErrorDescription(),
            BadResponseException => SharedStrings.BrivoViaServerError,
            BrivoViaCanceled => SharedStrings.BrivoViaServerError,
            _ => error.Message
        };
    }

}
