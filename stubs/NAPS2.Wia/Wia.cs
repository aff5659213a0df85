// Stand-in for NAPS2.Wia (WIA device transfers): a device API, not rebuilt. No scanner is ever attached: the
// device manager finds no device and lists none, so the suite's own "device not found" path runs.
using System;
using System.Collections.Generic;
using System.IO;

namespace NAPS2.Wia
{
    [Flags]
    public enum WiaPropertyFlags
    {
        Writeable = 2
    }

    public class WiaException : Exception
    {
        public WiaException(uint errorCode) : base($"WIA error 0x{errorCode:X}")
        {
            ErrorCode = errorCode;
        }

        public uint ErrorCode { get; }
    }

    public class WiaDeviceInfo
    {
        internal WiaDeviceInfo() { }

        public string DeviceID { get; internal set; }
    }

    public class WiaDeviceManager : IDisposable
    {
        private readonly List<WiaDeviceInfo> deviceInfos = new List<WiaDeviceInfo>();

        public IEnumerable<WiaDeviceInfo> GetDeviceInfos() => deviceInfos;

        public WiaDevice FindDevice(string deviceId)
        {
            return null;
        }

        public void Dispose() { }
    }

    public class WiaDevice : IDisposable
    {
        internal WiaDevice() { }

        public void Dispose() { }

        public WiaPropertyCollection Properties { get; } = new WiaPropertyCollection();

        public WiaItem FindSubItem(string name)
        {
            throw new WiaException(0x80210005);
        }
    }

    public class WiaItem : IDisposable
    {
        internal WiaItem() { }

        public WiaPropertyCollection Properties { get; } = new WiaPropertyCollection();

        public void SetProperty(int propertyId, int value)
        {
            var property = Properties.GetOrNull(propertyId);
            if (property != null)
                property.Value = value;
        }

        public WiaTransfer StartTransfer()
        {
            throw new WiaException(0x80210005);
        }

        public void Dispose() { }
    }

    public class WiaTransfer : IDisposable
    {
        internal WiaTransfer() { }

        public event EventHandler<WiaPageScannedEventArgs> PageScanned;

        public void Download()
        {
            throw new WiaException(0x80210005);
        }

        public void Dispose() { }
    }

    public class WiaPageScannedEventArgs : EventArgs
    {
        public Stream Stream { get; internal set; }
    }

    public class WiaPropertyCollection
    {
        private readonly Dictionary<int, WiaProperty> properties = new Dictionary<int, WiaProperty>();

        public WiaProperty GetOrNull(int propertyId)
        {
            return properties.TryGetValue(propertyId, out var property) ? property : null;
        }
    }

    public class WiaPropertyAttributes
    {
        public WiaPropertyFlags Flags { get; internal set; }
    }

    public class WiaProperty
    {
        internal WiaProperty() { }

        public string Name { get; internal set; }

        public int Type { get; internal set; }

        public WiaPropertyAttributes Attributes { get; } = new WiaPropertyAttributes();

        public object Value { get; set; }
    }
}
