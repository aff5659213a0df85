/*
 * Single-method contract for anything whose content can be reloaded through Refresh.
 */
namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels
{
    public interface IRefreshable
    {
        void Refresh();
    }
}
