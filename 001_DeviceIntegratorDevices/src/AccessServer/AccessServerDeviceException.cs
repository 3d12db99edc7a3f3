/*
 * Access-server-specific DeviceException that adds only the two message constructors.
 */
namespace DeviceIntegrator.Devices.AccessServer;

using System;
using Errors;

[Serializable]
public class AccessServerDeviceException : DeviceException
{
    public AccessServerDeviceException(string message)
        : base(message)
    {
    }

    public AccessServerDeviceException(string message, Exception? inner)
        : base(message, inner)
    {
    }
}
