/*
 * Event data carrying an optional, settable Windows Package that may be null.
 */
using System;
using global::Windows.ApplicationModel;

namespace QuareFen.Packages
{
    public class InstallPackageStateEventArgs : EventArgs
    {
        public Package? Package { get; set; }
    }
}
