/*
 * Writes and synchronizes end dates by unique device id, and exposes an online flag.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.EndDate;

public interface IEndDateSystem
{
    bool IsOnline { get; }

    void SynchronizeEndDate(string uniqueDeviceId, string cardNumber, DateTime startDate, DateTime endDate);
    void WriteEndDate(string uniqueDeviceId, DateTime endDate);
}
