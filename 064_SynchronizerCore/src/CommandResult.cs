/*
 * Command outcome; Success is zero, so a default value reads as success.
 */
namespace Synchronizer.Core
{
    public enum CommandResult
    {
        Success = 0,
        Error = 1,
    }
}
