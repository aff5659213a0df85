/*
 * Extends the reader: updates and lists data layer variables, and exposes a Changed event for
 * subscribers.
 */
using System;
using System.Collections.Generic;
namespace OfficeSuite.TagManager.GarnoVia.Types;

public interface ITagManagerProxy : ITagManagerReader
{
    void UpdateDataLayerVariable(string key, string value);

    IEnumerable<KeyValuePair<string, string>> GetDataLayerVariables();

    event EventHandler Changed;
}
