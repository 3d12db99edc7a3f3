/*
 * Reads and clears the locker number stored on the card on the attached reader, using the same
 * record read and write calls as the offline end-date writer. It is chosen when the settings do
 * not mark an online system. Both public operations log and rethrow failures and trace how long
 * they took.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;
using System.Diagnostics;
using System.Globalization;
using Quaratro.Common.Logs;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Offline;

/// <summary>
/// This implementation communicates directly with the card reader USB device. (no additional CARD servers in between)
/// </summary>
[Dependency]
public class OfflineLockerNumber : GantnerLockerNumber
{
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	private readonly IGantnerCardReaderSettings _cardReaderSettings;

	public OfflineLockerNumber(IGantnerCardReaderSettings cardReaderSettings)
	{
		_cardReaderSettings = cardReaderSettings;
	}

	public override bool CanBeUsed()
	{
		return !_cardReaderSettings.IsGantnerMifareOnlineSystem;
	}

	/// <summary>
	/// The card number appears only in logs. The record comes from whichever card is on the reader.
	/// </summary>
	public override string GetLockerNumber(string cardNumber)
	{
		var sw = new Stopwatch();
		sw.Start();

		Logger.Debug("Trying to get a locker number from card {0}.", cardNumber);

		try
		{
			var lockerInformation = _cardReader.ReadLockerInformation();

			// Returns locker one's number as invariant text only while it is in use. In use with
			// 42 gives "42". Not in use gives an empty string, whatever number is stored.
			var result = lockerInformation.LockerOneInUse ? lockerInformation.LockerOneNumber.ToString(CultureInfo.InvariantCulture) : string.Empty;
			Logger.Debug("Read locker number => {0}", result);

			return result;
		}
		catch (Exception ex)
		{
			Logger.Error(ex, "Failed to get locker number.");
			throw;
		}
		finally
		{
			sw.Stop();
			Logger.Trace("Read locker number from card {0} took {1} ms.", cardNumber, sw.Elapsed.TotalMilliseconds);
		}
	}

	public override void ClearLockerNumber()
	{
		var sw = new Stopwatch();
		sw.Start();

		Logger.Debug("Trying to clear a locker number from card.");

		try
		{
			// Read, modify, write keeps the rest of the record, such as the expiry date, and
			// resets only locker one's number and in-use flag.
			var lockerInformation = ReadLockerInformation();

            lockerInformation.LockerOneNumber = 0;
            lockerInformation.LockerOneInUse = false;

            if (TryWriteLockerInfo(lockerInformation) == false)
            {
                var lastErrorCode = _cardReader.GetLastErrorCode();
                Logger.Error("Can't clear locker's data on card. Error: {0}", lastErrorCode);
                throw new Exception("Error writing the card information. Please try again!");
            }

            Logger.Debug("locker number on card has been cleared.");
		}
		catch (Exception ex)
		{
			Logger.Error(ex, "Failed to clear the locker number from card.");
			throw;
		}
		finally
		{
			sw.Stop();
			Logger.Trace("Clear locker number from card took {0} ms.", sw.Elapsed.TotalMilliseconds);
		}
    }

	private Dto.LockerInfo ReadLockerInformation()
    {
        var lockerInformation = _cardReader.ReadLockerInformation();

        Logger.Debug("Data read from card: {0}",
	        new
	        {
		        expiryDate = lockerInformation?.ExpiryDate.ToString("yyyy-MM-dd HH:mm:ss"),
		        lockerNumber = lockerInformation?.LockerOneNumber
	        }.Dump());

        return lockerInformation;
    }

    private bool TryWriteLockerInfo(Dto.LockerInfo lockerInformation)
    {
        // Up to three attempts back to back. An exception from the write skips the remaining
        // attempts and reaches the catch in ClearLockerNumber.
        for (int i = 0; i < 3; i++)
        {
            Logger.Debug("Trying to clear locker's data on card, attempt {0}.", i + 1);

            if (_cardReader.WriteLockerInfo(lockerInformation))
            {
                return true;
            }
        }

        return false;
    }
}
