/*
 * Event arguments carrying one Windows application package, which the sender must set.
 */
using Package = Windows.ApplicationModel.Package;

namespace QuareFen.Windows.Packages
{
    public class InstallPackageStateEventArgs : EventArgs
    {
        public Package Package { get; set; } = null!;
    }
}
