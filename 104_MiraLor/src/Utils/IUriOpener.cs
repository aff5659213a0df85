/*
 * Contract that opens a URL string through a single OpenSafe call.
 */
namespace MiraLor.Utils;

public interface IUriOpener
{
    void OpenSafe(string url);
}
