using Newtonsoft.Json;
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response.Relaxx
{
    /// <summary>
    /// Defines the generic response.
    /// </summary>
    public class GenericResponseEx : GenericResponse
    {
        /// <summary>
        /// Gets or sets the request information.
        /// </summary>
        [JsonProperty("Result")]
        public override Entities.ResultInformationEntity RequestStatus
        {
            // The status is read from the JSON property "Result".
            get => base.RequestStatus;
            set => base.RequestStatus = value;
        }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        [JsonExtensionData]
        public override Dictionary<string, object> Parameters
        {
            // JSON properties with no matching member are collected here on reading and written
            // back flat on serialization.
            get => base.Parameters;
            set => base.Parameters = value;
        }
    }

    /// <summary>
    /// Adds a typed Tag payload, and subclasses may rename its JSON key.
    /// </summary>
    public class GenericResponseEx<TTag> : GenericResponseEx
    {
        /// <summary>
        /// Gets or sets the pull authorization tag.
        /// </summary>
        public virtual TTag Tag { get; set; }
    }
}
