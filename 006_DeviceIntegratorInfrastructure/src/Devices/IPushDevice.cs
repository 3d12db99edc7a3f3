/*
 * Device that accepts data pushed to it as an untyped object.
 */
namespace DeviceIntegrator.Infrastructure.Devices
{
    public interface IPushDevice
    {
        void Push(object data);
    }
}
