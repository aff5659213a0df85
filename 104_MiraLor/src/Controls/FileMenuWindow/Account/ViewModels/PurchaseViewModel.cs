/*
 * Empty bindable base type shared by each entry in the subscriptions and purchases list.
 */
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Account.ViewModels
{
    public abstract class PurchaseViewModel : BindableBase
    {
    }
}
