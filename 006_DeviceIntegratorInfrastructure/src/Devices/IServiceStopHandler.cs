/*
 * Gives implementers a hook to run when the service stops.
 */
namespace DeviceIntegrator.Infrastructure.Devices
{
    public interface IServiceStopHandler
    {
        void HandleStop();
    }
}
