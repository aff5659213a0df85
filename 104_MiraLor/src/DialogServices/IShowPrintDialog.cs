/*
 * Shows the print dialog; it takes no parameters and returns nothing.
 */
namespace MiraLor.DialogServices
{
    public interface IShowPrintDialog
    {
        void ShowPrintDialog();
    }
}
