/*
 * Typed reads by key in the try pattern: each call returns a success flag and gives the value
 * through its out parameter.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia.Types;

public interface ITagManagerReader
{
    bool TryGetBool(string key, out bool value);

    bool TryGetString(string key, out string value);

    bool TryGetInt(string key, out int value);

    bool TryGetUInt(string key, out uint value);

    bool TryGetVersion(string key, out Version value);
}
