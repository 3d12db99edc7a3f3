/*
 * Turns the service's start mode off with Disable and back on with Enable.
 */
namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    public interface IServiceStateManager
    {
        void Disable();

        void Enable();
    }
}
