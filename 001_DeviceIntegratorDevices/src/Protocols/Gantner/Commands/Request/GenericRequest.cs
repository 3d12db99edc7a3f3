namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request
{
    /// <summary>
    /// Defines the generic command request.
    /// </summary>
    public class GenericRequest : CommandBase
    {

        /// <summary>
        /// Gets or sets the unique device identifier.
        /// </summary>
        public string UniqueDeviceId { get; set; }
    }
}
