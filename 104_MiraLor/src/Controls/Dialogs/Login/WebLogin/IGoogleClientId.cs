/*
 * Returns a client identifier string for web login through one parameterless Get call.
 */
namespace MiraLor.Controls.Dialogs.Login.WebLogin
{
    public interface IGoogleClientId
    {
        string Get();
    }
}
