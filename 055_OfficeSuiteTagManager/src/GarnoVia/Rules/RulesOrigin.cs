/*
 * Where rules came from: a file, no file, or unavailable.
 */
namespace OfficeSuite.TagManager.GarnoVia.Rules;

public enum RulesOrigin
{
    File,

    NoFile,

    Unavailable,
}
