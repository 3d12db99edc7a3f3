using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags.Relaxx;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request.Relaxx
{
    /// <summary>
    /// Defines the save data carrier request.
    /// </summary>
    public class SaveDataCarrierRequest : GenericRequestEx<AuthorizationTag>
    {
        /// <summary>
        /// Gets or sets the data carrier payload.
        /// </summary>
        [JsonProperty(nameof(AuthorizationTag))]
        public override AuthorizationTag Tag
        {
            // The override only attaches the JSON name "AuthorizationTag", so the tag is
            // serialized under that key instead of "Tag".
            get => base.Tag;
            set => base.Tag = value;
        }
    }

    /// <summary>
    /// Defines the delete data carrier request.
    /// </summary>
    public class DeleteDataCarrierRequest : GenericRequestEx
    {
    }
}
