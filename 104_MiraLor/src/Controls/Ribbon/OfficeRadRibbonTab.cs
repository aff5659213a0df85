using Telerik.Windows.Controls;

namespace MiraLor.Controls.Ribbon
{
    /// <summary>
    /// A tab of the document programs' ribbon (<see cref="OfficeRadRibbonView"/>): each program's tabs derive
    /// from it and declare their groups in their own XAML.
    /// </summary>
    public class OfficeRadRibbonTab : RadRibbonTab
    {
    }
}
