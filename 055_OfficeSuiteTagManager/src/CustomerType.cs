/*
 * Customer segments; All is zero, so it is the default value.
 */
namespace OfficeSuite.TagManager;

public enum CustomerType
{
    All = 0,
    Premium = 1,
    Free = 2,
}
