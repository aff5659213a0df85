/*
 * Exposes a gallery's template expand button to UI Automation: OnApplyTemplate caches the
 * PART_ExpandButton template child, and the gallery's custom peer reports that cached button as
 * its only automation child.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Fluent;
using Fluent.Automation.Peers;

namespace QuareFen.Wpf.Controls
{
    public class MSInRibbonGallery : InRibbonGallery
    {
        internal ToggleButton ExpandButton { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast leaves ExpandButton null when the template lacks PART_ExpandButton or it
            // is another type; GetChildrenCore then returns an empty child list.
            ExpandButton = GetTemplateChild("PART_ExpandButton") as ToggleButton;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MSInRibbonGalleryAutomationPeer(this);
        }
    }

    public class MSInRibbonGalleryAutomationPeer : RibbonInRibbonGalleryAutomationPeer
    {
        public MSInRibbonGalleryAutomationPeer(MSInRibbonGallery owner) : base(owner)
        {
        }
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var result = new List<AutomationPeer>();

            var owner = Owner as MSInRibbonGallery;

            if (owner.ExpandButton != null)
            {
                var expandButton = UIElementAutomationPeer.CreatePeerForElement(owner.ExpandButton);
                result.Add(expandButton);
            }

            return result;
        }
    }
}
