/*
 * Describes one command as read from the catalogue JSON: its kind, group, request or response
 * pairing, parameters and supported devices.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Entities
{
    public class CommandDocumentationEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public CommandType CommandType { get; set; }
        public GroupEnum Group { get; set; }
        public bool IsRequest { get; set; }
        public string RequestCommand { get; set; }
        public string ResponseCommand { get; set; }
        public List<CommandParameterDocumentationEntity> Parameters { get; set; }
        public List<ManagedDeviceType> SupportedDevices { get; set; }

        /// <summary>
        /// Not read from JSON. CommandController.Initialize fills it in unless the entry already
        /// has a value, and CreateCommandFromJson deserialises into it.
        /// </summary>
        [JsonIgnore]
        public Type ClassType { get; set; }

        public override string ToString() => Name;
    }
}
