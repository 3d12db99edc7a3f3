namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response.DirectConnect
{
    /// <summary>
    /// Defines the GAT get locker info response.
    /// </summary>
    public class GetLockerInfoResponse : GenericResponse
    {
        /// <summary>
        /// Initializes the <see cref="GetLockerInfoResponse"/> class.
        /// </summary>
        public GetLockerInfoResponse()
        {
            // Caption is a fixed string, independent of the class name.
            this.Caption = "CR_GetLockerInfoResponse";
        }
    }
}
