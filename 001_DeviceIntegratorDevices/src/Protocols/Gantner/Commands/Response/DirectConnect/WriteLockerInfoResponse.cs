namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response.DirectConnect
{
    /// <summary>
    /// Defines a generic responses to the write locker info requests.
    /// </summary>
    public abstract class WriteLockerInfoResponse : GenericResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteLockerInfoResponse"/> class passing the required parameters.
        /// </summary>
        /// <param name="caption">The caption of the response.</param>
        protected WriteLockerInfoResponse(string caption)
        {
            // Each subclass supplies a fixed caption per card technology (Mifare, Legic). The
            // caption, not the class name, distinguishes the responses, so search by caption
            // string when tracing one.
            this.Caption = caption;
        }
    }

    /// <summary>
    /// Defines the write Mifare locker info response.
    /// </summary>
    public class WriteMifateLockerInfoResponse : WriteLockerInfoResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteMifateLockerInfoResponse"/> class passing the associated commands parameters.
        /// </summary>
        public WriteMifateLockerInfoResponse() : base("CR_WriteLockerInfoMifareResponse")
        {
        }
    }

    /// <summary>
    /// Defines the write Legic locker info response.
    /// </summary>
    public class WriteLegicLockerInfoResponse : WriteLockerInfoResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteLegicLockerInfoResponse"/> class passing the associated commands parameters.
        /// </summary>
        public WriteLegicLockerInfoResponse() : base("CR_WriteLockerInfoLegicResponse")
        {
        }
    }
}
