/*
 * Request without fields of its own; GenericRequestEx sets its caption from the class name.
 */
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags.Relaxx;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request.Relaxx
{
    public class GetAuthorizationsRequest : GenericRequestEx
    {
    }
}
