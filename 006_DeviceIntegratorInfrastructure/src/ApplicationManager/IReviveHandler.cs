/*
 * Revives a dead instance, returning success or errors as a Result.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    public interface IReviveHandler
    {
        Result<bool> Handle();
    }
}
