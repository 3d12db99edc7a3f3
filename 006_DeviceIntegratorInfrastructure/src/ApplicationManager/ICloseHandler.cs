/*
 * Close handler contract: check CanBeUsed before calling Handle.
 */
namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    public interface ICloseHandler
    {
        bool CanBeUsed();

        void Handle();
    }
}
