/*
 * Lists the connection progress states: connecting, still trying, and testing authorization.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    public enum ConnectMessageEnum
    {
        TryingToConnect,
        StillTrying,
        TestingAuthorization
    }
}
