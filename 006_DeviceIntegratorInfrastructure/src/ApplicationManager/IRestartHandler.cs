/*
 * Restart handler contract: check CanBeUsed before calling Handle.
 */
namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    public interface IRestartHandler
    {
        bool CanBeUsed();

        void Handle();
    }
}
