/*
 * Inherits all behaviour from FileMenuPrintViewModel and adds no members.
 */
namespace GalreRex.Mail.Wpf.ViewModels
{
    using MiraLor;
    public class PrintViewModel : FileMenuPrintViewModel
    {
        public PrintViewModel()
        {
        }

    }
}
