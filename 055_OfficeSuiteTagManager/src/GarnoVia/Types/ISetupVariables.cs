/*
 * Contract that yields setup variables as string key and value pairs.
 */
using System.Collections.Generic;
namespace OfficeSuite.TagManager.GarnoVia.Types;

public interface ISetupVariables
{
    IEnumerable<KeyValuePair<string, string>> GetVariables();
}
