/*
 * A single parameterless Save method that returns nothing.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface ISaveable
    {
        void Save();
    }
}
