/*
 * Reasons a move can fail, ranging from cancellation, access and space problems to unexpected
 * non-fatal errors.
 */
namespace Synchronizer.Core.Enums
{
    public enum MoveFailReason
    {
        Cancelled,
        NewDirectoryExists,
        NoAccessToNewDirectory,
        FileIsOpenenedByOtherProcess,
        FileCannotBeCopied,
        NotEnoughSpace,
        NewFileAppearedWhileMoving,
        UpdateSystemDataFailed,
        UnexpectedNotFatalError,
        NoAccessToExisting
    }
}
