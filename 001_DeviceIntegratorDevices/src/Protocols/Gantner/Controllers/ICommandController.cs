/*
 * Declares the Gantner command serializer: it turns a command object into JSON text and parses raw
 * JSON back into a CommandBase.
 */
using DeviceIntegrator.Devices.Protocols.Gantner.Commands;
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers;

public interface ICommandController : IGantnerController
{
    string CreateJsonFromCommand(object command);

    CommandBase CreateCommandFromJson(string rawData, Type? classType = null,
        ManagedDeviceType? deviceType = null);
}
