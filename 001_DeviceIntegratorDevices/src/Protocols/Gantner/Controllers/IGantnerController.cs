namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers;

/// <summary>
/// Common marker of the Gantner protocol controllers.
/// </summary>
public interface IGantnerController
{
}
