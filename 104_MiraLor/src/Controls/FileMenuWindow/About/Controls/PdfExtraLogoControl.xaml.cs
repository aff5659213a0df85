/*
 * Code-behind for an About-page logo control that only loads its markup.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.About.Controls;

public partial class PdfExtraLogoControl : UserControl
{
    public PdfExtraLogoControl()
    {
        InitializeComponent();
    }
}
