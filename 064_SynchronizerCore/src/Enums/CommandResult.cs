/*
 * Outcome of running a command, either success or error.
 */
namespace Synchronizer.Core.Enums
{
    public enum CommandResult
    {
        Success,

        Error
    }
}
