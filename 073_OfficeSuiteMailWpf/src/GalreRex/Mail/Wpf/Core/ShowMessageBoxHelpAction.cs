/*
 * Turns the check-box message box into a help notice: only an OK button, the right button as
 * default, no check box.
 */
using GalreRex.Organizer.Wpf.Core;

namespace GalreRex.Mail.Wpf.Core
{
	public class ShowMessageBoxHelpAction : ShowMessageBoxWithCheckAction
	{
		public ShowMessageBoxHelpAction()
		{
			base.MessageBoxButton = Framework.Wpf.Prism.MessageBoxButton.OK;
		}

		protected override bool IsRightButtonDefault()
		{
			return true;
		}

		protected override bool IsCheckBoxVisible()
		{
			return false;
		}
	}
}
