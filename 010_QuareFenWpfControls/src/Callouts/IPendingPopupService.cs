/*
 * Adds to the popup service a pending queue, the shown popup's id, a switch that enables showing,
 * and removal by id.
 */
using System.Windows;
using System.Threading.Tasks;
using QuareFen.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Callouts
{
    public interface IPendingPopupService : IPopupService<PendingPopupSettings>
    {
        bool HasPendingPopups { get; }
        string? ActivePopupId { get; }

        Task EnablePopups();
        bool RemovePopup(string id);
    }
}
