namespace DeviceIntegrator.Devices.CardReader;

/// <summary>
/// Pushes membership end dates to the card or to the backing system.
/// </summary>
public interface IEndDateSynchronizer
{
    /// <summary>
    /// Check if synchronization could be performed
    /// E.g. GatNet can write only when Relaxx is offline
    /// </summary>
    bool CanBeUsed();
    /// <summary>
    /// Must be called before any write, since writes go through this reader.
    /// </summary>
    void SetCardReader(ICardReader cardReader);
    void SynchronizeEndDate(string cardNumber, DateTime startDate, DateTime endDate);
    /// <summary>
    /// Writes to the card in the reader; the synchronize call instead targets a given card number.
    /// </summary>
    void WriteEndDate(DateTime expiryDate);
}
