/*
 * A grid overlay that is sized to a child element and placed over it on a canvas, with hyperlinks
 * opened through a shared helper.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using QuareFen.Wpf.Controls;
using MiraLor.Utils;

namespace OnlineImageSearch
{
    /// <summary>
    /// Interaction logic for ImageDecorator.xaml
    /// </summary>
    public partial class ImageDecorator : Grid
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {

            // Uses the custom automation peer only while AutomatableContainers.Enabled is true;
            // otherwise falls back to the default Grid peer.
            return AutomatableContainers.Enabled ? new AutomatableContainerPeer(this) : base.OnCreateAutomationPeer();
        }
        
        public ImageDecorator()
        {
            InitializeComponent();
        }

        public void Decorate(Visual parent, FrameworkElement child)
        {
            Width = child.ActualWidth;
            Height = child.ActualHeight + Border.BorderThickness.Bottom - Border.BorderThickness.Top;
            // TransformToAncestor throws if parent is not an ancestor of child; the child's origin
            // in parent coordinates becomes this overlay's canvas position.
            Point position = child.TransformToAncestor(parent).Transform(new Point());
            Canvas.SetTop(this, position.Y);
            Canvas.SetLeft(this, position.X);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            UriUtils.OpenSafe(e.Uri.ToString());
        }

    }
}
