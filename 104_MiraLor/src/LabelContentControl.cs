using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>A labelled group (Header) whose content a collapsible group can hide.</summary>
    public class LabelContentControl : HeaderedContentControl
    {
        public static readonly DependencyProperty IsCollapsibleProperty = DependencyProperty.Register(
            nameof(IsCollapsible), typeof(bool), typeof(LabelContentControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsContentVisibleProperty = DependencyProperty.Register(
            nameof(IsContentVisible), typeof(bool), typeof(LabelContentControl), new PropertyMetadata(true));

        public bool IsCollapsible
        {
            get => (bool)GetValue(IsCollapsibleProperty);
            set => SetValue(IsCollapsibleProperty, value);
        }

        public bool IsContentVisible
        {
            get => (bool)GetValue(IsContentVisibleProperty);
            set => SetValue(IsContentVisibleProperty, value);
        }

        protected override AutomationPeer OnCreateAutomationPeer() => new LabelContentControlAutomationPeer(this);
    }
}
