/*
 * Stateless PurchaseViewModel subtype; only its type identifies the entry.
 */
namespace MiraLor.Controls.FileMenuWindow.Account.ViewModels
{
    public class LoaderViewModel : PurchaseViewModel
    {
    }
}
