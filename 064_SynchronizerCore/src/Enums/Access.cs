/*
 * Access outcomes; Allowed is listed first, so it is the default value.
 */
namespace Synchronizer.Core.Enums;

public enum Access
{
    Allowed,
    FullControlDenied,
    ListDirectoryDenied,
}
