/*
 * Writes an expiry date by reading the locker record from the card on the attached reader,
 * changing only its expiry date and writing the whole record back in up to three attempts. It
 * applies when the settings do not mark an online system, the opposite condition to the online
 * synchronizer. Failures are logged and rethrown, and the elapsed time is traced in every case.
 */
using System;
using System.Diagnostics;
using DeviceIntegrator.Devices.CardReader.Gantner.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using Quaratro.Common.Logs;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Offline;

/// <summary>
/// This implementation communicates directly with the card reader USB device. (no additional CARD servers in between)
/// </summary>
[Dependency]
public class OfflineEndDateSynchronizer : GantnerEndDateSynchronizer
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IGantnerCardReaderSettings _cardReaderSettings;

    public OfflineEndDateSynchronizer(IGantnerCardReaderSettings cardReaderSettings)
    {
        _cardReaderSettings = cardReaderSettings;
    }

    public override bool CanBeUsed()
    {
        return !_cardReaderSettings.IsGantnerMifareOnlineSystem;
    }

    public override void SynchronizeEndDate(string cardNumber, System.DateTime startDate, System.DateTime endDate)
    {
        // The card number and start date are not used. The end date goes to whichever card is on
        // the reader.
        WriteEndDate(endDate);
    }

    public override void WriteEndDate(System.DateTime expiryDate)
    {
        var sw = new Stopwatch();
        sw.Start();

        Logger.Debug("Writing expiry date {0:yyyy-MM-dd HH:mm} on card.", expiryDate);

        try
        {
            // The reader throws when the card cannot be read, so the record is non-null here.
            // Writing back the whole record keeps the locker fields as they were.
            var lockerInformation = ReadLockerInformation();
            lockerInformation.ExpiryDate = expiryDate;

            if (TryWriteLockerInfo(lockerInformation) == false)
            {
                var lastErrorCode = _cardReader.GetLastErrorCode();
                Logger.Error("Can't write locker's data on card. Error: {0}", lastErrorCode);
                throw new Exception("Error write card information. Please try again!");
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to write expiry date {0:yyyy-MM-dd HH:mm} on card.", expiryDate);
            throw;
        }
        finally
        {
            sw.Stop();
            Logger.Trace("Writing expiry date {0:yyyy-MM-dd HH:mm} on card took {1} ms.", expiryDate, sw.Elapsed.TotalMilliseconds);
        }
    }

    private LockerInfo ReadLockerInformation()
    {
        var lockerInformation = _cardReader.ReadLockerInformation();

        Logger.Debug("Locker information read from card: {0}.",
            new
            {
                expiryDate = lockerInformation?.ExpiryDate.ToString("yyyy-MM-dd HH:mm"),
                lockerNumber = lockerInformation?.LockerOneNumber
            }.Dump());

        return lockerInformation;
    }

    private bool TryWriteLockerInfo(LockerInfo lockerInformation)
    {
        // Three attempts back to back with no delay. An exception from WriteLockerInfo ends the
        // loop and reaches the caller.
        for (int i = 0; i < 3; i++)
        {
            Logger.Debug("Trying to save date on card, attempt {0}.", i + 1);

            if (_cardReader.WriteLockerInfo(lockerInformation))
            {
                return true;
            }
        }

        return false;
    }
}
