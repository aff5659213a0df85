/*
 * Keeps all of ShowMessageBoxWithCheckAction's behavior but reports the check box as hidden.
 */
using System.Windows.Interactivity;
using OfficeSuite.Organizer.Common.Constants;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class ShowMessageBoxWithoutCheckAction : ShowMessageBoxWithCheckAction
    {
        protected override bool IsCheckBoxVisible()
        {
            return false;
        }
    }
}
