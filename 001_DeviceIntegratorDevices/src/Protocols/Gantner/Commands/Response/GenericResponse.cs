namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response
{
    /// <summary>
    /// Defines the generic command response.
    /// </summary>
    public class GenericResponse : CommandResponse
    {
    }
}
