/*
 * Enumerates three connection progress messages; with no explicit values they are numbered 0, 1
 * and 2.
 */
namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
	public enum ConnectMessageEnum
	{
		TryingToConnect,
		StillTrying,
		TestingAuthorization
	}
}
