namespace QuareFen.Core.Contracts.DeviceIdentification
{
    public interface IDeviceIdProvider
    {
        string GetDeviceId();
    }
}
