/*
 * Reasons a rules load can fail: lock unavailable, or unreadable content.
 */
namespace OfficeSuite.TagManager.GarnoVia.Rules;

public enum RulesLoadFailureKind
{
    LockUnavailable,

    Unreadable,
}
