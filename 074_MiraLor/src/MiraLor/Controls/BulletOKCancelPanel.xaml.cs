/*
 * Code-behind for a StackPanel that holds the markup's OK button. It exposes that button's clicks
 * as its own Click event and, like the other bullet panels, picks its automation peer by the
 * AutomatableContainers.Enabled switch.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using QuareFen.Wpf.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for BulletOKCancelPanel.xaml
    /// </summary>
    public partial class BulletOKCancelPanel : StackPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if(!AutomatableContainers.Enabled)
            {
                return base.OnCreateAutomationPeer();
            }
            return new AutomatableContainerPeer(this);
        }

        public BulletOKCancelPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers are attached straight to BtnOK, so the sender they receive is the button rather
        /// than this panel.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { BtnOK.Click += value; }
            remove { BtnOK.Click -= value; }
        }
    }
}
