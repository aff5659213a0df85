using OfficeSuite.BrivoVia.Exceptions;
using QuareFen.Localization.Resources;

namespace SynchronizerApp.Extensions;

internal static class ServerErrorCodeExtensions
{
    /// <summary>
    /// The message shown when a server error stops syncing; a code without its own text reads as the
    /// unknown server error.
    /// </summary>
    public static string Localize(this ServerCodeErrorException.ApiErrorCode errorCode)
    {
        return errorCode switch
        {
            ServerCodeErrorException.ApiErrorCode.FileNotFound => SharedStrings.MSCEfaeEntryNotFound,
            ServerCodeErrorException.ApiErrorCode.InsufficientStorage => SharedStrings.MSCEfaeOutOfStorage,
            ServerCodeErrorException.ApiErrorCode.UserHasNoWriteAccess => SharedStrings.MSCEfaeNoWriteAccess,
            ServerCodeErrorException.ApiErrorCode.UserHasNoFilefolderAccess => SharedStrings.MSCEfaeNoReadAccess,
            ServerCodeErrorException.ApiErrorCode.ExpiredToken or ServerCodeErrorException.ApiErrorCode.ApikeyHasExpired
                or ServerCodeErrorException.ApiErrorCode.AuthenticationFailed => SharedStrings.MSCEinvalidToken,
            _ => SharedStrings.MSCEUnknownServerError,
        };
    }
}
