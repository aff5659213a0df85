/*
 * Generic try-parse shape: it returns success as a bool and writes the parsed value to result.
 */
namespace MiraLor.TagManager.Providers;

public delegate bool TryParseConfigDelegate<T>(string input, out T result);
