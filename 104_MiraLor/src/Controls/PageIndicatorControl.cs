using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// The "page of pages" hint that PageIndicatorScreenViewerBehavior shows beside the scroll bar's thumb: its content is the text.
    /// </summary>
    public class PageIndicatorControl : ContentControl
    {
    }
}
