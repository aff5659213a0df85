/*
 * Works with scanners through two WIA layers: the automation library lists scanners and shows its
 * item and property dialogs, while NAPS2.Wia performs the actual transfer. Scan finds the device
 * by ID, picks flatbed or feeder from the device settings, and copies the user's edited device and
 * item properties onto it. It then downloads each page as an Image, recording the horizontal and
 * vertical DPI on this instance along the way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using QuareFen.Logging;
using NAPS2.Wia;
using WIA;

namespace PDFEditorApp.WIAScanners;

public class ScannersManager
{
    /// <summary>
    /// Set only during Scan, from item properties 6147 and 6148 respectively; both stay 0 until a
    /// scan carries them.
    /// </summary>
    public double HorizontalDpi { get; private set; }
    public double VerticalDpi { get; private set; }

    //WIA.CommonDialogClass() has been replaced with public WIA.CommonDialog()
    public void ShowDeviceProperties(Device device)
    {
        new CommonDialog().ShowDeviceProperties(device);
    }

    public Items ShowSelectItems(Device device)
    {
        return new CommonDialog().ShowSelectItems(device);
    }

    /// <summary>
    /// Returns one Image per page in arrival order, and the caller owns them. Cancellation is only
    /// observed when a page arrives, by throwing OperationCanceledException from the page handler.
    /// </summary>
    public List<Image> Scan(string scannerId, IProperties modifiedItemProperties, IProperties modifiedDeviceProperties, CancellationToken token)
    {
        var images = new List<Image>();

        using var deviceManager = new WiaDeviceManager();
        using var device = deviceManager.FindDevice(scannerId);
        // The exception message lists each available device ID on its own line.
        if (device == null)
        {
            var availableDevices = "";
            foreach (var deviceId in deviceManager.GetDeviceInfos())
            {
                availableDevices += deviceId.DeviceID + Environment.NewLine;
            }
            throw new Exception("The device with provided ID could not be found. Available Devices:" + Environment.NewLine + availableDevices);
        }
        string paperSource = GetPaperSource(modifiedDeviceProperties);
        using (var item = device.FindSubItem(paperSource))
        {
            SetModifiedProperties(device, item, paperSource, modifiedItemProperties, modifiedDeviceProperties);

            using (var transfer = item.StartTransfer())
            {
                transfer.PageScanned += (sender, args) =>
                {
                    using (args.Stream)
                    {
                        // check every time we scan a page for a cancellation request
                        token.ThrowIfCancellationRequested();
                        using var bitmap = new Bitmap(args.Stream);

                        //workaround because constructor Image.FromStream(args.Stream, true); creates a Gdi+ exception
                        var filePath = Path.GetTempFileName();
                        File.Delete(filePath);
                        bitmap.Save(filePath, ImageFormat.Png);
                        images.Add(Image.FromFile(filePath));
                    }
                };
                transfer.Download();
            }
        }

        return images;
    }

    private string GetPaperSource(IProperties modifiedDeviceProperties)
    {
        // Defaults to flatbed: when property 3088 is absent or equals 2 the source is Flatbed, and
        // any other value selects Feeder.
        int documentHandlingSelect = 2;
        foreach (Property p in modifiedDeviceProperties)
        {
            if (p.PropertyID == 3088)
            {
                documentHandlingSelect = p.Value;
                break;
            }
        }
        return documentHandlingSelect == 2
                ? "Flatbed"
                : "Feeder";
    }

    /// <summary>
    /// Device properties are written before item properties. For a feeder, item property 3096 is
    /// set to 0 first, so a user value for the same ID in modifiedItemProperties can still replace
    /// it afterwards.
    /// </summary>
    private void SetModifiedProperties(WiaDevice device, WiaItem item, string paperSource, IProperties modifiedItemProperties, IProperties modifiedDeviceProperties)
    {
        // set device properties
        Log.WriteRelease(nameof(ScannersManager), "Start changing Device pops");
        foreach (Property modifiedAttr in modifiedDeviceProperties)
        {
            SetWIAProperty(device.Properties, modifiedAttr.PropertyID, modifiedAttr.Value);
        }
        Log.WriteRelease(nameof(ScannersManager), "Stop changing Device pops");

        // set item properties
        Log.WriteRelease(nameof(ScannersManager), "Start changing Items pops");
        if (paperSource.Equals("Feeder")) { item.SetProperty(3096, 0); }  //feeder, no multipage determination or 1 paper selected.
        foreach (Property modifiedAttr in modifiedItemProperties)
        {
            int propId = modifiedAttr.PropertyID;
            var value = modifiedAttr.Value;
            // The DPI values are recorded whether or not the write below succeeds.
            if (propId == 6147) { HorizontalDpi = value; }
            else if (propId == 6148) { VerticalDpi = value; }

            SetWIAProperty(item.Properties, propId, value);
        }
        Log.WriteRelease(nameof(ScannersManager), "Stop changing Items pops");
    }

    public List<ScannerViewModel> GetDevices()
    {
        // Uses the WIA automation DeviceManager, not NAPS2, and keeps only scanner-type devices,
        // wrapping each without connecting to it.
        var deviceManager = new DeviceManager();
        var list = new List<ScannerViewModel>();
        foreach (DeviceInfo deviceInfo in deviceManager.DeviceInfos)
        {
            if (deviceInfo.Type == WiaDeviceType.ScannerDeviceType)
            {
                list.Add(new ScannerViewModel(deviceInfo));
            }
        }
        return list;
    }

    /// <summary>
    /// Writes a value only when the property exists, has Type 3, is flagged Writeable and its
    /// current value differs as a string from the new one, e.g. 300 and "300" count as equal. Any
    /// exception is logged and swallowed, so one bad property does not stop the remaining writes.
    /// </summary>
    private void SetWIAProperty(WiaPropertyCollection properties, int propId, object propValue)
    {
        try
        {
            WiaProperty wiaProperty = properties.GetOrNull(propId);
            if (wiaProperty != null && wiaProperty.Type == 3)
            {
                Log.WriteRelease(nameof(SetWIAProperty), $"Getting property with ID={propId} and Name= {wiaProperty.Name}");
                string oldValue = wiaProperty.Value.ToString();
                Log.WriteRelease(nameof(SetWIAProperty), $"The old value = {oldValue}");
                if (!oldValue.Equals(propValue.ToString()) && (wiaProperty.Attributes.Flags & WiaPropertyFlags.Writeable) != 0)
                {
                    Log.WriteRelease(nameof(SetWIAProperty), $"Setting property with ID={propId} => oldValue={oldValue} = newValue={propValue}");
                    wiaProperty.Value = propValue;
                    Log.WriteRelease(nameof(SetWIAProperty), $"The new value is set for ID={propId} newValue={propValue}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.WriteError(nameof(ScannersManager), $"Try to set {propId} to {propValue} failed with: {ex}");
        }
    }
}
