using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    /// <summary>
    /// Provides the status of this instance, wrapped in a Result.
    /// </summary>
    public interface IInstanceStatusProvider
    {
        Result<InstanceStatus> Provide();
    }
}
