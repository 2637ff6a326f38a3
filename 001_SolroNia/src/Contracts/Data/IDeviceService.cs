namespace SolroNia.Contracts.Data
{
    /// <summary>
    /// Device facts given by the platform head: they identify this tablet to the POS server.
    /// </summary>
    public interface IDeviceService
    {
        string GetDeviceID();

        string GetDeviceName();

        string GetIpAddress();
    }
}
