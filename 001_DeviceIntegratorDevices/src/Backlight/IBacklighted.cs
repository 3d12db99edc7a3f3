/*
 * Exposes one getter returning BacklightOutput flags, which may combine several outputs.
 */
namespace DeviceIntegrator.Devices.Backlight
{
	public interface IBacklighted
	{
		BacklightOutput GetBacklightOutput();
	}
}
