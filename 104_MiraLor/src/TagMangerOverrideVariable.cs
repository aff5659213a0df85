/*
 * Declares an immutable key/value pair record with value equality.
 */
namespace MiraLor
{
    public record TagMangerOverrideVariable(string Key, string Value);
}
