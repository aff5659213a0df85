/*
 * Sets the WPF process render mode from the hardware acceleration setting: Disabled forces
 * software rendering, Enabled uses the default, and Auto decides by the video card. In Auto,
 * software rendering is chosen when the app configuration disables automatic acceleration or when
 * the detected card's name and driver version match the built-in list. Card details come from the
 * registry when stored there, with a background WMI query refreshing the stored value. Otherwise
 * WMI is queried at once and the answer is written to the registry.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Interop;
using System.Management;
using MiraLor.Settings;
using System.Threading.Tasks;

namespace MiraLor.Utils
{
#pragma warning disable CS1591
    public class HWAccelerationUtils
    {
        /// <summary>
        /// Maps a card name to the driver versions that turn acceleration off in Auto mode. An
        /// empty list matches every driver, and a single entry is read as a pattern in which "*"
        /// matches any part.
        /// </summary>
        static Dictionary<string, List<string>> _predefinedDisabledCards = new()
        {
            { "Intel(R) Iris(R) Xe Graphics", new(){ "27.20.100.9615"} },
        };

        public static void InitHWAcceleration()
        {
            ApplyHardwareAccelerationSetting();
        }

        public static bool DetectAutoDisableAcceleration()
        {
            // The configuration flag alone disables acceleration, without querying the video card.
            if (AppConfiguration.DisableAutoHardwareAcceleration)
                return true;

            var vci = GetVideoCardIdentification();
            // If no card is found or its name is not in the list, acceleration stays on.
            return vci != null && _predefinedDisabledCards.ContainsKey(vci.Name)
            && ShouldDisableAccelerationFor(vci, _predefinedDisabledCards[vci.Name]);
        }

        // Try to read from registry: but don't delete entries from registry here
        internal static VideoCardInfo GetVideoCardIdentification()
        {
            // A stored value is returned at once, so the render mode is decided without waiting
            // for WMI. The background rerun rewrites the registry for later reads and is not
            // awaited.
            if (new QuarefenRegistries().TryReadVCInfo(out var inRegistry))
            {
                // In case video card or driver version has changed
                Task.Run(DetectAndWriteToRegistry).Forget(QuareFen.ErrorHandler.DoNothing);
                return inRegistry;
            }

            // With nothing stored, detection runs synchronously, and its result is both stored and
            // returned.
            return DetectAndWriteToRegistry();
        }

        private static VideoCardInfo DetectAndWriteToRegistry()
        {
            var toWriteVci = DetectVideoCard();
            if(toWriteVci != null)
                new QuarefenRegistries().WriteVCInfo(toWriteVci);

            return toWriteVci;
        }

        // Should be called when actual search starts
        private static VideoCardInfo DetectVideoCard()
        {
            try
            {
                using var managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * from Win32_VideoController");
                using var objects = managementObjectSearcher.Get();
                // Only the first video controller WMI returns is used. With no controllers, or on
                // any exception while querying or reading properties, the result is null.
                foreach (var v in objects)
                {
                    return new VideoCardInfo()
                    {
                        Name = v["Name"].ToString(),
                        DriverVersion = v["DriverVersion"].ToString()
                    };
                }
            }
            catch
            {

            }

            return null;
        }

        private static void ApplyHardwareAccelerationSetting()
        {
            // Any value other than these three leaves the render mode unchanged.
            switch (GeneralOfficeSettings.IsHardwareAccelerationEnabled)
            {
                case HardwareAccelerationSetting.Disabled:
                    {
                        RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                        break;
                    }
                case HardwareAccelerationSetting.Enabled:
                    {
                        RenderOptions.ProcessRenderMode = RenderMode.Default;
                        break;
                    }
                case HardwareAccelerationSetting.Auto:
                    {
                        ApplyPredefinedAccelerations();
                        break;
                    }
            }
        }

        private static bool ShouldDisableAccelerationFor(VideoCardInfo vci, List<string> versions)
        {
            if ((versions?.Count ?? 0) == 0)
                return true;

            // versions = "1.*.12.*", ex : "1.1.0.15"
            // versions = "1.2.3.44, 1.0.34.56, ..." ex : "1.0.34", "1.2.3.44" 
            if (versions.Count == 1) // 1.*.12.*
            {
                try
                {
                    var vciVersions = vci.DriverVersion.Split('.');
                    var parts = versions[0].Split('.');
                    if (vciVersions.Length != parts.Length)
                        return false;
                    for (var i = 0; i < parts.Length; i++)
                    {
                        // Parts compare as integers, so "01" equals "1". A non-numeric part throws
                        // and is caught as no match.
                        if (parts[i] != "*" && int.Parse(parts[i]) != int.Parse(vciVersions[i]))
                            return false;
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                // With several entries, each is an exact full version string, and the driver
                // version must equal one of them.
                return !string.IsNullOrEmpty(versions.Find(v => v == vci.DriverVersion));
            }
        }

        private static void ApplyPredefinedAccelerations()
        {
            if (DetectAutoDisableAcceleration())
            {
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            }
            else
            {
                RenderOptions.ProcessRenderMode = RenderMode.Default;
            }
        }

        // ReSharper disable once UnusedMember.Local
        private static bool IsIntelIrisXeGraphics()
        {
            // Enumerates present PCI devices through SetupAPI and reports whether any device
            // instance id begins with the prefix checked below.
            var isDetected = false;

            // https://learn.microsoft.com/en-us/windows/win32/api/setupapi/nf-setupapi-setupdigetclassdevsa
            // https://learn.microsoft.com/en-us/windows-hardware/drivers/display/children-of-gpu-adapter
            // https://learn.microsoft.com/en-us/windows/win32/api/setupapi/nf-setupapi-setupdienumdevicesa

            var handle = SetupApi.SetupDiGetClassDevs(
                IntPtr.Zero,
                "PCI",
                0,
                DiGetClassFlags.DIGCF_PRESENT | DiGetClassFlags.DIGCF_ALLCLASSES);

            if (handle != SetupApi.INVALID_HANDLE_VALUE)
            {
                var isFound = true;
                uint memberIndex = 0;
                var devInfoData = new SP_DEVINFO_DATA();
                var instPath = new System.Text.StringBuilder(1024); // 4 * MAX_PATH
                while (isFound)
                {
                    // SetupAPI requires cbSize to hold the structure's size before each
                    // enumeration call.
                    var req = System.Runtime.InteropServices.Marshal.SizeOf(devInfoData);
                    devInfoData.cbSize = (uint)req;
                    isFound = SetupApi.SetupDiEnumDeviceInfo(handle, memberIndex, ref devInfoData);
                    if (isFound)
                    {
                        instPath.Clear();
                        var requiredSize = 0;
                        var capacity = 1024;
                        // An id longer than the 1024-character buffer makes this call fail, and
                        // that device is skipped.
                        if (SetupApi.SetupDiGetDeviceInstanceId(handle, ref devInfoData, instPath, capacity, ref requiredSize))
                        {
                            if (instPath.ToString().StartsWith(@"PCI\VEN_8086&DEV_9A49"))
                            {
                                // Intel Iris Xe id
                                isDetected = true;
                                break;
                            }
                        }
                    }

                    memberIndex++;
                }

                // The device info list is released whether the loop ends normally or by the break.
                SetupApi.SetupDiDestroyDeviceInfoList(handle);
            }

            return isDetected;
        }
    }
#pragma warning restore CS1591
}
