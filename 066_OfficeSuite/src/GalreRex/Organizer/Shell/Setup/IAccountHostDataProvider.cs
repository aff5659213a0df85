/*
 * Declares the lookup that returns combined mail and calendar host settings.
 */
namespace GalreRex.Organizer.Shell.Setup
{
    public interface IAccountHostDataProvider
    {
        AccountHostData GetHostDataMatch(string host);
    }
}
