/*
 * Contract that turns UTF-8 encoded JSON bytes into tag manager configuration.
 */
namespace OfficeSuite.TagManager.GarnoVia.Serialization;

public interface ITagManagerJsonParser
{
    TagManagerConfigJson Parse(byte[] utf8Json);
}
