/*
 * Reports the ribbon tab control's children to UI Automation and adds the control's minimize
 * button as one more child peer, so automation clients can find that button.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using Fluent.Automation.Peers;

namespace QuareFen.Wpf.Controls.Ribbon
{
    public class MSRibbonTabControlAutomationPeer : RibbonTabControlAutomationPeer
    {
        public MSRibbonTabControlAutomationPeer(MSRibbonTabControl owner)
            : base(owner)
        {
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base may return null, so an empty list is used in that case to allow the append.
            List<AutomationPeer> children = base.GetChildrenCore() ?? new List<AutomationPeer>();
            // The constructor only accepts an MSRibbonTabControl, so this cast yields that owner.
            MSRibbonTabControl owner = Owner as MSRibbonTabControl;

            if (owner.MinimizeButton != null)
            {
                // CreatePeerForElement returns the element's existing peer or creates one.
                AutomationPeer minimizerPeer = UIElementAutomationPeer.CreatePeerForElement(owner.MinimizeButton);
                children.Add(minimizerPeer);
            }
            return children;
        }
    }
}
