/*
 * Serves one device ID through two interfaces by delegating each call to MsDeviceId.GetDeviceId.
 */
namespace QuareFen.Windows.DeviceIdentification
{
    public class DeviceIdProvider : QuareFen.Core.Contracts.DeviceIdentification.IDeviceIdProvider, QuareFen.BrivoVia.DeviceIdentification.IDeviceIdService
    {
        public string GetDeviceId()
        {
            return MsDeviceId.GetDeviceId();
        }
    }
}
