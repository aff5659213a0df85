// Stand-in for the Windows Image Acquisition COM library (namespace WIA): a device API, not rebuilt. No scanner
// is ever attached: the device manager lists no device, so the suite's own "no scanner" path runs. Property
// values are dynamic, as the COM interop hands its variants.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WIA
{
    public enum WiaDeviceType
    {
        ScannerDeviceType = 1
    }

    public class DeviceManager
    {
        public IEnumerable DeviceInfos { get; } = new List<DeviceInfo>();
    }

    public class DeviceInfo
    {
        internal DeviceInfo() { }

        public WiaDeviceType Type { get; internal set; }

        public Properties Properties { get; } = new Properties();

        public Device Connect()
        {
            throw new COMException("The WIA device is not connected.");
        }
    }

    public class Device
    {
        internal Device() { }

        public Items Items { get; } = new Items();

        public Properties Properties { get; } = new Properties();
    }

    public class Items
    {
        private readonly List<Item> items = new List<Item>();

        // WIA numbers its items from 1.
        public Item this[int index] => items[index - 1];
    }

    public class Item
    {
        internal Item() { }

        public Properties Properties { get; } = new Properties();
    }

    public interface IProperties : IEnumerable
    {
    }

    public class Properties : IProperties
    {
        private readonly List<Property> properties = new List<Property>();

        public Property this[object index]
        {
            get
            {
                foreach (Property property in properties)
                {
                    if (index is int id ? property.PropertyID == id : property.Name == (string)index)
                        return property;
                }
                throw new COMException("The WIA property was not found.");
            }
        }

        public IEnumerator GetEnumerator() => properties.GetEnumerator();
    }

    public class Property
    {
        public int PropertyID { get; internal set; }

        public string Name { get; internal set; }

        public dynamic Value { get; set; }
    }

    public static class PropertyExtensions
    {
        // The interop exposes the value's getter as a method too (the property also has a by-reference setter).
        public static dynamic get_Value(this Property property) => property.Value;
    }

    public class CommonDialog
    {
        public void ShowDeviceProperties(Device device)
        {
            throw new COMException("The WIA device is not connected.");
        }

        public Items ShowSelectItems(Device device)
        {
            throw new COMException("The WIA device is not connected.");
        }
    }
}
