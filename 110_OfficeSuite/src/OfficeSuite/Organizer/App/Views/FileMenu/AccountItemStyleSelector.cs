/*
 * Picks a style per item in the account list. Account entries and the upgrade-to-premium entry
 * each get a named style from the container's resources; any other item, a null item or a
 * non-FrameworkElement container falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    public class AccountItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;

            if (element != null && item != null)
            {
                if (item is AccountViewModel)
                {
                    // FindResource throws when the key cannot be found from the container upward,
                    // so both style keys must be in scope wherever this list is hosted.
                    return element.FindResource("AccountItemStyle") as Style;
                }
                else if (item is UpgradeToPremiumViewModel)
                {
                    return element.FindResource("UpgradeItemStyle") as Style;
                }
            }

            return base.SelectStyle(item, container);
        }
    }
}
