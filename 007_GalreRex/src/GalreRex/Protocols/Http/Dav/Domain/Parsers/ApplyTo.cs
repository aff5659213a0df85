/*
 * Groups scope choices per method: Copy and Lock offer resource only or with ancestors, Propfind
 * also children.
 */
namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public static class ApplyTo
{
    public enum Copy
    {
        ResourceOnly,
        ResourceAndAncestors,
    }

    public enum Lock
    {
        ResourceOnly,
        ResourceAndAncestors,
    }

    public enum Propfind
    {
        ResourceOnly,
        ResourceAndChildren,
        ResourceAndAncestors,
    }
}
