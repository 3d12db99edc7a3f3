using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// A provider without input parameters.
    /// </summary>
    public interface IBaseProvider<TResult>
    {
        Result<TResult> Provide();
    }
}
