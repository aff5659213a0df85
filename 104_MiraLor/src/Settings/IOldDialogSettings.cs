/*
 * Dialog settings holding a collection of window placements.
 */
using QuareFen.Configuration;

namespace MiraLor.Settings
{
    public interface IOldDialogSettings
    {
        IItemCollection<IWindowPlacement> WindowPlacements { get; }
    }
}
