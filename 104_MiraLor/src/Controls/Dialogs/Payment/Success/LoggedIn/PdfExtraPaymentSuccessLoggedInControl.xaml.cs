/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Payment.Success.LoggedIn;

/// <summary>
/// Interaction logic for PdfExtraPaymentSuccessLoggedInControl.xaml
/// </summary>
public partial class PdfExtraPaymentSuccessLoggedInControl : UserControl
{
    public PdfExtraPaymentSuccessLoggedInControl()
    {
        InitializeComponent();
    }
}
