using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Payment.Success
{
    /// <summary>
    /// The view of the payment-success step (PaymentSuccessViewModelUpdate2023): sign in or create
    /// an account.
    /// </summary>
    public partial class PaymentSuccessControlUpdate2023 : UserControl
    {
        public PaymentSuccessControlUpdate2023()
        {
            InitializeComponent();
        }
    }
}
