using System;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.Backlight
{
	/// <summary>
	/// Flags enum, so outputs combine with bitwise OR. Each output has its own bit, so outputs
	/// do not overlap.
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
		Output9 = 256,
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
