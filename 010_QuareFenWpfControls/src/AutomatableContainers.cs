using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// Whether the suite's layout containers (panels, pickers, overlays) show up in UI automation as
    /// containers of their own: on in the automation test mode of the program's configuration. Off, each
    /// keeps the peer that WPF gives its base class.
    /// </summary>
    public static class AutomatableContainers
    {
        public static bool Enabled => MiraLor.AppConfiguration.AutomationTestModeEnabled;
    }

    /// <summary>
    /// The automation peer of a container: a pane that lists its children and is reached by the
    /// element's automation id or, without one, its name.
    /// </summary>
    public class AutomatableContainerPeer : FrameworkElementAutomationPeer
    {
        public AutomatableContainerPeer(FrameworkElement owner)
            : base(owner)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        protected override string GetAutomationIdCore()
        {
            string automationId = base.GetAutomationIdCore();
            return string.IsNullOrEmpty(automationId) ? ((FrameworkElement)Owner).Name : automationId;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }
    }

    /// <summary>A Border that is an automation container (see AutomatableContainers).</summary>
    public class AutomatableBorder : Border
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomatableContainers.Enabled ? new AutomatableContainerPeer(this) : base.OnCreateAutomationPeer();
        }
    }

    /// <summary>A StackPanel that is an automation container (see AutomatableContainers).</summary>
    public class AutomatableStackPanel : StackPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomatableContainers.Enabled ? new AutomatableContainerPeer(this) : base.OnCreateAutomationPeer();
        }
    }

    /// <summary>A ContentControl that is an automation container (see AutomatableContainers).</summary>
    public class AutomatableContentControl : ContentControl
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomatableContainers.Enabled ? new AutomatableContainerPeer(this) : base.OnCreateAutomationPeer();
        }
    }
}
