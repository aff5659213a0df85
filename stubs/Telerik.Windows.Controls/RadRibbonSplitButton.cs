// Stand-in for Telerik UI for WPF's ribbon split button (Telerik.Windows.Controls): the ribbon's form of the split
// button, whose DropDownContent opens below it; only the members the suite calls.
namespace Telerik.Windows.Controls
{
    public class RadRibbonSplitButton : RadSplitButton
    {
    }
}
