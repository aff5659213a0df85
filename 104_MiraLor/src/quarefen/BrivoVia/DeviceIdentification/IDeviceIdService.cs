namespace QuareFen.BrivoVia.DeviceIdentification
{
    /// <summary>
    /// The identifier that this device sends to the account service.
    /// </summary>
    public interface IDeviceIdService
    {
        string GetDeviceId();
    }
}
