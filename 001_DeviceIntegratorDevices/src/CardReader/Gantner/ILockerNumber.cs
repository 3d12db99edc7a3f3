namespace DeviceIntegrator.Devices.CardReader.Gantner;

/// <summary>
/// Reads and clears the locker number on a Gantner card.
/// </summary>
public interface ILockerNumber
{
    /// <summary>
    /// Check if locker number could be read from card
    /// E.g. Locker number could be read only from GatNet when Relaxx is offline
    /// </summary>
    /// <returns>True if could be read</returns>
    bool CanBeUsed();
    /// <summary>
    /// Must be called before any other member is used.
    /// </summary>
    void SetCardReader(IGantnerCardReader cardReader);
    /// <summary>
    /// Get locker number from card
    /// </summary>
    /// <returns>Locker number or empty string, never null</returns>
    string GetLockerNumber(string cardNumber);
    /// <summary>
    /// Try remove locker number from card
    /// </summary>
    void ClearLockerNumber();
}
