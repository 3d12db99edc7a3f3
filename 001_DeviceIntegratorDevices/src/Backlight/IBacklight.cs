using System;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.Backlight
{
	/// <summary>
	/// Flags enum, so outputs combine with bitwise OR. Output9 is 0xFF (255), not 256, so it
	/// overlaps Output1 through Output8 together; testing HasFlag(Output9) is true only when all
	/// eight are set.
	/// </summary>
	[Flags]
	public enum BacklightOutput
	{
		None = 0,
		Output1 = 1,
		Output2 = 2,
		Output3 = 4,
		Output4 = 8,
		Output5 = 16,
		Output6 = 32,
		Output7 = 64,
		Output8 = 128,
		Output9 = 0xFF,
		Output10 = 512,
	}

	/// <summary>
	/// Takes a BacklightOutput mask, so several outputs can be switched in one call.
	/// </summary>
	public interface IBacklight
	{
		void TurnOn(BacklightOutput output);
		void TurnOff(BacklightOutput output);
	}
}
