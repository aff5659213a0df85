/*
 * Shows items in a panel where each item is wrapped in a BanderolItemContainer and given an
 * automation ID, taken from the item's view model or derived from the item's type.
 */
using MiraLor.Banderols.UI.BanderolsPanel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MiraLor.Banderols.UI
{
    public class BanderolsPanelControl : ItemsControl
    {
        public BanderolsPanelControl()
        {
            DefaultStyleKey = typeof(BanderolsPanelControl);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new BanderolsPanelControlAutomationPeer(this);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new BanderolItemContainer();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that is already a BanderolItemContainer is used directly, so no extra
            // wrapper is created.
            return item is BanderolItemContainer;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is UIElement elementAsUIElement && item != null)
            {
                // Items that are not BanderolViewModel instances still get an ID, computed from
                // their runtime type.
                string automationId = item is BanderolViewModel viewModel ? viewModel.AutomationId : BanderolViewModel.AutomationIdOf(item.GetType());
                AutomationProperties.SetAutomationId(elementAsUIElement, automationId);
            }
        }
    }
}
