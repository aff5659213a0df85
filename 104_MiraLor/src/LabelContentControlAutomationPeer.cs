/*
 * Presents a LabelContentControl to UI Automation as a Group control element and, only while the
 * owner is collapsible, as an expand/collapse provider backed by the owner's IsContentVisible
 * property.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace MiraLor
{
    public class LabelContentControlAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
    {
        /// <summary>
        /// Kept with its specific type so IsCollapsible and IsContentVisible can be read.
        /// </summary>
        private readonly LabelContentControl owner;

        public LabelContentControlAutomationPeer(LabelContentControl owner) : base(owner)
        {
            this.owner = owner;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Group;
        }

        protected override string GetClassNameCore()
        {
            return nameof(LabelContentControl);
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // IsCollapsible is checked on every query, so clients see the pattern only while it is
            // true.
            if (patternInterface == PatternInterface.ExpandCollapse && owner.IsCollapsible)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        public ExpandCollapseState ExpandCollapseState
        {
            get
            {
                // A non-collapsible owner reports LeafNode whatever its content visibility is.
                if (!owner.IsCollapsible)
                {
                    return ExpandCollapseState.LeafNode;
                }

                return owner.IsContentVisible
                    ? ExpandCollapseState.Expanded
                    : ExpandCollapseState.Collapsed;
            }
        }

        public void Expand()
        {
            // When the owner is not collapsible, the call returns without changing anything and
            // without throwing.
            if (!owner.IsCollapsible)
                return;

            owner.IsContentVisible = true;
        }

        public void Collapse()
        {
            if (!owner.IsCollapsible)
                return;

            owner.IsContentVisible = false;
        }
    }
}
