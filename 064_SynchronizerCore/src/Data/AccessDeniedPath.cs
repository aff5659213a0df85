/*
 * Pairs a local relative path with an Access level, fixed at construction.
 */
using Synchronizer.Core.Enums;

namespace Synchronizer.Core.Data;

public class AccessDeniedPath(string localRelativePath, Access access)
{
    public string LocalRelativePath { get; } = localRelativePath;
    public Access Access { get; } = access;
}
