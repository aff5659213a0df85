/*
 * Contract that takes no input and returns a protocol URI as a string.
 */
namespace MiraLor.BrivoVia.Upgrade
{
    public interface IBackToAppProtocolService
    {
        string GetProtocolUri();
    }
}
