using DeviceIntegrator.Devices.Protocols.Gantner.Enums;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request.DirectConnect
{
    /// <summary>
    /// Defines a base locker info request that aims to write the next data on chips.
    /// </summary>
    public abstract class WriteLockerInfoRequest : GenericRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteLockerInfoRequest"/> class passing the required parameters.
        /// </summary>
        /// <param name="caption">The caption of the request.</param>
        protected WriteLockerInfoRequest(string caption)
        {
            // Each subclass passes a fixed caption, one per card technology (Mifare, Legic). The
            // caption string, not the class name, is what distinguishes the requests. Renaming a
            // subclass leaves the sent caption unchanged, while editing the string changes the
            // command.
            this.Caption = caption;
        }
    }

    /// <summary>
    /// Defines the request command for writing Mifare locker info on card response.
    /// </summary>
    public class WriteMifareLockerInfoRequest : WriteLockerInfoRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteMifareLockerInfoRequest"/> class passing the command's associated parameters.
        /// </summary>
        public WriteMifareLockerInfoRequest() : base("CR_WriteLockerInfoMifareRequest")
        {
        }
    }

    /// <summary>
    /// Defines the request command for writing Legic locker info on card response.
    /// </summary>
    public class WriteLegicLockerInfoRequest : WriteLockerInfoRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteLegicLockerInfoRequest"/> class passing the command's associated parameters.
        /// </summary>
        public WriteLegicLockerInfoRequest() : base("CR_WriteLockerInfoLegicRequest")
        {
        }
    }
}
