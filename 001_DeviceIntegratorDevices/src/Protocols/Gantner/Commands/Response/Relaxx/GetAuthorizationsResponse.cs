/*
 * Response whose Tag is a collection of AuthorizationTag objects. The override only maps the
 * property to the JSON name "AuthorizationTags"; it reads and writes the same value as the base
 * Tag.
 */
using System.Collections.Generic;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags.Relaxx;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response.Relaxx
{
    public class GetAuthorizationsResponse : GenericResponseEx<ICollection<AuthorizationTag>>
    {
        /// <summary>
        /// Gets or sets the authorization tags.
        /// </summary>
        [JsonProperty("AuthorizationTags")]
        public override ICollection<AuthorizationTag> Tag
        {
            get => base.Tag;
            set => base.Tag = value;
        }
    }
}
