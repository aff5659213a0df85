using GalreRex.Framework.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Popups
{
    /// <summary>
    /// The popup body (corner radius, shadow depth and colour) under the name that the callouts and
    /// the XAML of this assembly use.
    /// </summary>
    public class OfficeSuitePopupContent : GalreRexPopupContent
    {
    }
}
