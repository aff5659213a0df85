// Stand-in for Telerik UI for WPF, which no registry serves here: only the members the suite calls.
namespace Telerik.Windows.Controls
{
    /// <summary>A separator line among a menu's items.</summary>
    public class RadMenuSeparatorItem : RadMenuItem
    {
    }
}
