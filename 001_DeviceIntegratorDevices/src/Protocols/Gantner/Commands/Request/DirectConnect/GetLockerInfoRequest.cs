namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request.DirectConnect
{
    /// <summary>
    /// Defines the GAT get locker info request.
    /// </summary>
    public class GetLockerInfoRequest : GenericRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetLockerInfoRequest"/> class.
        /// </summary>
        public GetLockerInfoRequest()
        {
            // Caption is a fixed string, not the class name, so renaming the class does not change
            // what is sent.
            this.Caption = "CR_GetLockerInfoRequest";
        }
    }
}
