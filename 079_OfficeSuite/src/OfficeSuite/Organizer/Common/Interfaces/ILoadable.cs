/*
 * A single parameterless Load method that returns nothing.
 */
namespace OfficeSuite.Organizer.Common.Interfaces;

public interface ILoadable
{
    void Load();
}
