/*
 * Exposes a single parameterless Save method with no result.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface ISaveable
    {
        void Save();
    }
}
