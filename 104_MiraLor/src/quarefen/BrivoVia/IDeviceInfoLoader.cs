using System.Threading.Tasks;
using QuareFen.BrivoVia.Data;

namespace QuareFen.BrivoVia
{
    /// <summary>
    /// Reads the device profile that the account service and analytics are sent.
    /// </summary>
    public interface IDeviceInfoLoader
    {
        Task<DeviceInfo2> LoadAsync();

        DeviceInfo2 Load();
    }
}
