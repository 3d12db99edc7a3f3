/*
 * Net writer operations: synchronizing end dates, and reading and clearing locker numbers.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter;

public interface IGatNetWriter7000
{
    void SynchronizeEndDate(string cardNumber, DateTime startDate, DateTime endDate);
    string GetLockerNumber(string cardNumber);
    void ClearLockerNumber();
}
