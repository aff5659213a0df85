/*
 * Reports a storage problem with a fatal flag and a message; the handler writes its answer back
 * through Decision.
 */
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.EventArguments;

public class StorageManagerEventArgs(bool isFatal, string message)
{
    public bool IsFatal { get; private set; } = isFatal;

    public string Message { get; private set; } = message;

    public UserDecision Decision { get; set; }
}
