/*
 * Stops the running service, with no result returned.
 */
namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    public interface IServiceStopper
    {
        void Stop();
    }
}
