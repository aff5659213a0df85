/*
 * Exposes a single parameterless Load method with no result.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface ILoadable
    {
        void Load();
    }
}
