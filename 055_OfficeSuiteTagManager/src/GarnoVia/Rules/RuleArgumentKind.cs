/*
 * Kinds of rule argument; Missing is first, so it is the default value.
 */
namespace OfficeSuite.TagManager.GarnoVia.Rules;

internal enum RuleArgumentKind
{
    Missing,

    Literal,

    Macro,
}
