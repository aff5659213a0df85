/*
 * Declares asynchronous presentation of the multiple-plans dialog, with or without an explicit
 * discount code.
 */
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public interface IMultiplePlansDialogPresenter
    {
        Task Present(string clickedBy);
        Task Present(string clickedBy, string discountCode);
    }
}
