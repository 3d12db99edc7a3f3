/*
 * Contract for one disposable Gantner reader connection. It opens, closes and resets the device,
 * reads card numbers, exchanges locker info and end dates, and gives signals. The CardDetected and
 * Opened events sit beside switches that turn auto-scan on and off and set its interval. The last
 * error code, its description and ClearLastErrorCode together report device errors.
 */
using DeviceIntegrator.Devices.CardReader.Common;
using DeviceIntegrator.Devices.CardReader.Gantner.Dto;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels;

public interface IGantnerChannel : IDisposable
{
    event Action<ChannelCardDetectedEventArgs> CardDetected;
    event Action Opened;

    bool IsActive { get; }
    int AutoScanInterval { get; }

    void Init();
    bool OpenDevice();
    void CloseDevice();
    bool ResetDevice();
    void WriteEndDate(DateTime endDate);
    void SynchronizeEndDate(string cardNumber, DateTime startDate, DateTime endDate);
    void ClearLockerNumber();
    string GetLockerNumber(string cardNumber);
    bool WriteLockerInfo(LockerInfo li);
    LockerInfo GetLockerInfo();
    void SignalAsync(params SignalParameter[] parameters);
    string GetCardUniqueNumber();
    void EnableAutoScan();
    void DisableAutoScan();
    void SetAutoScanInterval(int interval);

    /// <summary>
    /// Gets last error code
    /// </summary>
    string GetLastErrorCode();

    /// <summary>
    /// Gets last error description for known errors otherwise should return error code
    /// </summary>
    string GetLastErrorDescription();

    void ClearLastErrorCode();
}
