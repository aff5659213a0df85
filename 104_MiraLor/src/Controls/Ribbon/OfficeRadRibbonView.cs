using Telerik.Windows.Controls;

namespace MiraLor.Controls.Ribbon
{
    /// <summary>
    /// The document programs' ribbon, on the Telerik ribbon view: the programs' ribbons derive from it and
    /// declare their tabs in their own XAML.
    /// </summary>
    public class OfficeRadRibbonView : RadRibbonView
    {
    }
}
