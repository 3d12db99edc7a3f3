/*
 * Documents one command parameter: its name, type text, description and the devices that support
 * it.
 */
using System.Collections.Generic;
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Entities
{
    public class CommandParameterDocumentationEntity
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public List<ManagedDeviceType> SupportedDevices { get; set; }
        public string Description { get; set; }
    }
}
