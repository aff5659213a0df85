/*
 * Hosts the key-activation UI as a stack panel with a bindable ActivateCommand. When the
 * AutomatableContainers switch is on, it supplies a custom automation peer so UI automation can
 * reach the panel's contents.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Wpf.Controls;

namespace MiraLor.Controls.Dialogs;

public partial class ActivateControl : StackPanel
{
    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
        // With the switch off, the panel keeps WPF's default peer.
        if (!AutomatableContainers.Enabled)
        {
            return base.OnCreateAutomationPeer();
        }

        return new AutomatableContainerPeer(this);
    }

    public static readonly DependencyProperty ActivateCommandProperty =
        DependencyProperty.Register("ActivateCommand", typeof(ICommand), typeof(ActivateControl), new PropertyMetadata(null));
    public ActivateControl()
    {
        InitializeComponent();
    }

    public ICommand ActivateCommand
    {
        get => (ICommand)GetValue(ActivateCommandProperty);
        set => SetValue(ActivateCommandProperty, value);
    }
}
