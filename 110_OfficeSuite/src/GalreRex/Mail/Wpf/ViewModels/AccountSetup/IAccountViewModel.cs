/*
 * Declares forward and backward navigation steps, both returning nothing, for account setup view
 * models.
 */
namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
    using System.Windows;

    public interface IAccountViewModel
    {
        void Continue();

        void Back();
    }
}
