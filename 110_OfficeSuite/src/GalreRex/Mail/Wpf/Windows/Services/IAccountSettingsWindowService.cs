/*
 * Extends IWindowService with a ShowWindow overload that also takes a data context object.
 */
namespace GalreRex.Mail.Wpf.Windows.Services
{
	public interface IAccountSettingsWindowService : IWindowService
	{
		void ShowWindow(object dataContext);
	}
}
