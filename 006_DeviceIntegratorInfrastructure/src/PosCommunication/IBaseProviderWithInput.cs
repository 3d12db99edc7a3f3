using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// A provider with input parameters.
    /// </summary>
    public interface IBaseProviderWithInput<TInput, TResult>
    {
        Result<TResult> Provide(TInput input);
    }
}
