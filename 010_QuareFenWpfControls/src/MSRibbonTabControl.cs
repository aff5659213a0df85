/*
 * Caches the template's MinimizeButton part after each template application, for use by the custom
 * automation peer returned from OnCreateAutomationPeer; it is null when the part is absent.
 */
using System.Windows.Automation.Peers;
using Fluent;
using QuareFen.Wpf.Controls.Ribbon;

namespace QuareFen.Wpf.Controls
{
    public class MSRibbonTabControl : RibbonTabControl
    {
        internal ToggleButton MinimizeButton { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            MinimizeButton = GetTemplateChild("MinimizeButton") as ToggleButton;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MSRibbonTabControlAutomationPeer(this);
        }
    }
}
