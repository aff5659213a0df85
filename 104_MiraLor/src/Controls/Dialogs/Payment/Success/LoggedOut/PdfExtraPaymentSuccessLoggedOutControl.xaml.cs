/*
 * Code-behind for a WPF user control with no added logic: the constructor just calls
 * InitializeComponent to build its XAML content.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Payment.Success.LoggedOut;

/// <summary>
/// Interaction logic for PdfExtraPaymentSuccessLoggedOutControl.xaml
/// </summary>
public partial class PdfExtraPaymentSuccessLoggedOutControl : UserControl
{
    public PdfExtraPaymentSuccessLoggedOutControl()
    {
        InitializeComponent();
    }
}
