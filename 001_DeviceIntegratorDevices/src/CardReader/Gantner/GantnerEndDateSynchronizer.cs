/*
 * Base for end-date writers. Subclasses decide through CanBeUsed whether they apply, and they use
 * the reader passed to SetCardReader.
 */
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner;

public abstract class GantnerEndDateSynchronizer : IEndDateSynchronizer
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    protected IGantnerCardReader _cardReader;

    public abstract bool CanBeUsed();

    public abstract void SynchronizeEndDate(string cardNumber, System.DateTime startDate, System.DateTime endDate);

    public abstract void WriteEndDate(System.DateTime expiryDate);

    public void SetCardReader(ICardReader cardReader)
    {
        // The cast throws unless the reader is a Gantner reader. It must be set before any write.
        _cardReader = (IGantnerCardReader)cardReader;
    }
}
