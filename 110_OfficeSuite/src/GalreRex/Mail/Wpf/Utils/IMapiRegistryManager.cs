/*
 * Declares a default mail client check whose outcome is raised through two events, since the
 * method returns nothing.
 */
namespace GalreRex.Mail.Wpf.Utils
{
	using System;

	public interface IMapiRegistryManager
	{
		void EnsureIsDefaultMailClient();

		event EventHandler DefaulMailClientConfirmed;

		event EventHandler PromptForDefaultMailClient;
	}
}
