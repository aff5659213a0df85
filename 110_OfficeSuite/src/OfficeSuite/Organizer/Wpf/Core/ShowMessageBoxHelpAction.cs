/*
 * Message box action for help messages: it sets the buttons to OK, makes the right button the
 * default and keeps the check box hidden.
 */
using OfficeSuite.Framework.Wpf.Prism;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class ShowMessageBoxHelpAction : ShowMessageBoxWithCheckAction
    {
        public ShowMessageBoxHelpAction()
        {
            MessageBoxButton = MessageBoxButton.OK;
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
