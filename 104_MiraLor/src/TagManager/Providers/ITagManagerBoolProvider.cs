/*
 * Looks up a boolean by key; the result tells whether a value was produced.
 */
namespace MiraLor.TagManager.Providers;

public interface ITagManagerBoolProvider
{
    bool TryGetBool(string key, out bool value);
}
