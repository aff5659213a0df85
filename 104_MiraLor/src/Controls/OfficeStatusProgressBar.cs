using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// The progress bar of a window's or view's status bar (the PDF print preview's, 119's PrintPreviewContainer).
    /// </summary>
    public class OfficeStatusProgressBar : ProgressBar
    {
    }
}
