/*
 * Wraps one WIA scanner entry, reading its name and ID once and holding a lazily opened device
 * connection that Connect creates and Disconnect releases.
 */
using System.Runtime.InteropServices;
using Prism.Mvvm;
using WIA;

namespace PDFEditorApp.WIAScanners;

public class ScannerViewModel : BindableBase
{
    private readonly DeviceInfo deviceInfo;
    private Device device;

    public ScannerViewModel(DeviceInfo deviceInfo)
    {
        this.deviceInfo = deviceInfo;
        Name = deviceInfo.Properties["Name"].get_Value();
        DeviceID = deviceInfo.Properties["Device ID"].get_Value();
    }

    public string Name { get; }

    public string DeviceID { get; }

    public bool IsConnected => this.device != null;

    public WIA.Properties ItemProperties
    {
        // Reading either property connects to the scanner as a side effect; Items[1] is the first
        // item, as WIA automation collections start at 1.
        get => IsConnected ? device.Items[1].Properties : Connect().Items[1].Properties;
    }

    public WIA.Properties DeviceProperties
    {
        get => IsConnected ? device.Properties : Connect().Properties;
    }

    public Device Connect()
    {
        if (!IsConnected)
        {
            this.device = deviceInfo.Connect();
        }
        return this.device;
    }

    public void Disconnect()
    {
        if (IsConnected)
        {
            // Releasing the COM object and clearing the field lets the next Connect open a new
            // device.
            Marshal.ReleaseComObject(device);
            this.device = null;
        }
    }
}
