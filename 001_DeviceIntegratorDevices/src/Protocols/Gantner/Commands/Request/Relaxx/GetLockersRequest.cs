/*
 * Request without fields; GenericRequestEx sets its caption to the class name.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request.Relaxx
{
    public class GetLockersRequest : GenericRequestEx
    {
    }
}
