using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// The automation peer that a control holding a scrolling list gives in automation test mode: it answers the
    /// scroll pattern of the first ScrollViewer inside the control, so that a test scrolls the list through the control.
    /// </summary>
    internal class ScrollViewerConainerAutomationPeer : UserControlAutomationPeer
    {
        public ScrollViewerConainerAutomationPeer(UserControl owner)
            : base(owner)
        {
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Scroll)
            {
                ScrollViewer scrollViewer = FindScrollViewer(Owner);
                if (scrollViewer != null)
                {
                    return UIElementAutomationPeer.CreatePeerForElement(scrollViewer)?.GetPattern(patternInterface);
                }
            }

            return base.GetPattern(patternInterface);
        }

        private static ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ScrollViewer found = child as ScrollViewer ?? FindScrollViewer(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
