/*
 * Picks the container style for items in the account list by the item's type.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;

namespace OfficeSuite.Organizer.App.Views.FileMenu;

public class AccountItemStyleSelector : StyleSelector
{
    public override Style SelectStyle(object item, DependencyObject container)
    {
        // FindResource searches upward from the container and throws if the key is not found.
        // Items of any other type, or a container that is not a FrameworkElement, get the base
        // selector's choice.
        if (container is FrameworkElement containerAsFrameworkElement)
        {
            if (item is OfficeSuite.Mail.Wpf.ViewModels.FileMenu.AccountViewModel)
            {
                return containerAsFrameworkElement.FindResource("AccountItemStyle") as Style;
            }

            if (item is UpgradeToPremiumViewModel)
            {
                return containerAsFrameworkElement.FindResource("UpgradeItemStyle") as Style;
            }
        }

        return base.SelectStyle(item, container);
    }
}
