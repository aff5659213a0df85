/*
 * Message box action preset to show only an OK button, hide the check box and make the right-hand
 * button the default.
 */
using GalreRex.Framework.Wpf.Prism;

namespace GalreRex.Mail.Wpf.Core
{
    public class ShowMessageBoxHelpAction : ShowMessageBoxWithCheckAction
    {
        public ShowMessageBoxHelpAction()
        {
            MessageBoxButton = MessageBoxButton.Ok;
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
