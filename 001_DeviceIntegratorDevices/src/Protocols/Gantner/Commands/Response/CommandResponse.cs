using Newtonsoft.Json;
using System.ComponentModel;
using DeviceIntegrator.Devices.Protocols.Gantner.Entities;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response
{
    /// <summary>
    /// Defines the base command response.
    /// </summary>
    public class CommandResponse : CommandBase
    {
        /// <summary>
        /// Gets or sets the request information.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public virtual ResultInformationEntity RequestStatus { get; set; }

        /// <summary>
        /// Indicates that the command refers to a response.
        /// </summary>
        public override bool IsResponse => true;

        /// <summary>
        /// Responses are never notifications, so CommunicationController raises CommandReceived for
        /// them.
        /// </summary>
        public override bool IsNotification => false;
    }
}
