/*
 * Declares one operation that takes a redirect URL to start.
 */
namespace QuareFen.Authorization.BrivoViaApi
{
    public interface IProcessStarter
    {
        void Start(string redirectUrl);
    }
}
