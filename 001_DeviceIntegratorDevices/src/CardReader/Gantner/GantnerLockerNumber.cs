/*
 * Base for locker-number sources. Subclasses select themselves through CanBeUsed and use the
 * reader passed to SetCardReader, which must come first.
 */
using Quaratro.Common.Logs;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner;

public abstract class GantnerLockerNumber : ILockerNumber
{
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	protected IGantnerCardReader _cardReader;

	public abstract bool CanBeUsed();

	public abstract string GetLockerNumber(string cardNumber);

	public abstract void ClearLockerNumber();

	public void SetCardReader(IGantnerCardReader cardReader)
	{
		_cardReader = cardReader;
	}
}
