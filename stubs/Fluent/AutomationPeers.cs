// Stand-in for Fluent.Ribbon (not served here): the automation peers that the suite's controls
// derive from.
using System.Windows.Automation.Peers;

namespace Fluent.Automation.Peers
{
    public class RibbonAutomationPeer : FrameworkElementAutomationPeer
    {
        public RibbonAutomationPeer(Ribbon owner)
            : base(owner)
        {
        }
    }

    public class RibbonTabControlAutomationPeer : FrameworkElementAutomationPeer
    {
        public RibbonTabControlAutomationPeer(RibbonTabControl owner)
            : base(owner)
        {
        }
    }

    public class RibbonInRibbonGalleryAutomationPeer : FrameworkElementAutomationPeer
    {
        public RibbonInRibbonGalleryAutomationPeer(InRibbonGallery owner)
            : base(owner)
        {
        }
    }

    public class RibbonSplitButtonAutomationPeer : FrameworkElementAutomationPeer
    {
        public RibbonSplitButtonAutomationPeer(SplitButton owner)
            : base(owner)
        {
        }
    }
}
