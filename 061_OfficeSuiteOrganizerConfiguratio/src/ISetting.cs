/*
 * One configuration entry: a string key paired with its raw string value.
 */
namespace OfficeSuite.Organizer.Configuration;

public interface ISetting
{
    string Key { get; }
    string Value { get; }
}
