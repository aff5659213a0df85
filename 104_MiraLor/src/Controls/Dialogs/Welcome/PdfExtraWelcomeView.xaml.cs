/*
 * Code-behind whose only logic is loading the view's XAML content.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Welcome;

public partial class PdfExtraWelcomeView : UserControl
{
    public PdfExtraWelcomeView()
    {
        InitializeComponent();
    }
}
