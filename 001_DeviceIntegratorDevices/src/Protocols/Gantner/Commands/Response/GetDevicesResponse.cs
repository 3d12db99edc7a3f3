/*
 * The Parameters property here hides the inherited dictionary and types each value as a
 * DeviceEntity keyed by string.
 */
using System.Collections.Generic;
using DeviceIntegrator.Devices.Protocols.Gantner.Entities;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response
{
    public class GetDevicesResponse : CommandResponse
    {
        public Dictionary<string, DeviceEntity> Parameters { get; set; }
    }
}
