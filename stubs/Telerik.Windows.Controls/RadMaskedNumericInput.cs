// Stand-in for Telerik UI for WPF's masked numeric input (not served by any registry): a plain control that the
// account setup views place for a port number; no masking.
namespace Telerik.Windows.Controls
{
    using System.Windows.Controls;

    public class RadMaskedNumericInput : Control
    {
    }
}
