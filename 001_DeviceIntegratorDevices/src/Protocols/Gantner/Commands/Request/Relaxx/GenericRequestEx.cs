using System.Collections.Generic;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags.Relaxx;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request.Relaxx
{
    /// <summary>
    /// Defines the basic methods for all client specific commands.
    /// </summary>
    public class GenericRequestEx : GenericRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericRequestEx"/> class.
        /// </summary>
        public GenericRequestEx()
        {
            // GetType() returns the most derived class, so subclasses such as GetLockersRequest
            // get their own class name as caption without setting it.
            this.Caption = this.GetType().Name;
        }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        [JsonExtensionData]
        public override Dictionary<string, object> Parameters
        {
            // [JsonExtensionData] writes each entry as a top-level JSON property instead of a
            // nested "Parameters" object. On reading, it collects properties that match no member.
            get => base.Parameters;
            set => base.Parameters = value;
        }
    }

    /// <summary>
    /// Defines the basic methods for all client specific commands.
    /// </summary>
    public class GenericRequestEx<TTag> : GenericRequestEx
    {
        /// <summary>
        /// Gets or sets the data carrier payload.
        /// </summary>
        public virtual TTag Tag { get; set; }
    }
}
