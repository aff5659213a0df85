/*
 * A message box action with only an Ok button and no check box, whose right button is the default.
 * The rest of its behavior is inherited from ShowMessageBoxWithCheckAction.
 */
using System.Windows.Interactivity;
using OfficeSuite.Organizer.Common.Constants;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class ShowMessageBoxHelpAction : ShowMessageBoxWithCheckAction
    {
        public ShowMessageBoxHelpAction()
        {
            MessageBoxButton = Framework.Wpf.Prism.MessageBoxButton.Ok;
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
