/*
 * Base class for tag payloads. It carries a record id and a deletion flag and keeps unmapped JSON
 * members in Parameters as extension data; GenerateRecordId replaces RecordId with a new random
 * Guid.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags
{
    public abstract class BaseTag : BaseCommonData
    {
        public Guid RecordId { get; set; }

        public bool IsDeleted { get; set; }

        [JsonExtensionData]
        public override Dictionary<string, object> Parameters
        {
            get { return base.Parameters; }
            set { base.Parameters = value; }
        }

        public void GenerateRecordId()
        {
            this.RecordId = Guid.NewGuid();
        }
    }
}
